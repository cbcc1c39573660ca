/*
 * Bakes collision-sphere and cast-point positions from character and effect prefabs into XML and
 * length-prefixed binary files, driven from the component's inspector context menu in the editor.
 * StartClutAnim gathers prefab paths through FindFile, instantiates each one under this object,
 * and samples marker spheres per animation with ClutAnim and a root bone per attack with
 * ClutSkillCast, filling the dicAnim* tables and dicSkillCastPosition before serialising them.
 * StartClutEffect follows the same path for effect prefabs through ClutEffect, filling
 * dicEffectCol and dicEffectColSize. ReadClutAnim reloads the collider section of the binary file
 * into dicAnimCol. Each Start method clears its own tables first, so they hold only the latest
 * run.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security;

/// <summary>
///  动作判定球生成
/// </summary>
public class AnimatorColliderClut : MonoBehaviour {

    //加载角色预制件进行逐帧慢播放进行技能施放点计算
    //技能施放点可以用在施法者和目标之间的连线效果
    public Dictionary<string, Dictionary<string, List<Vector3>>> dicSkillCastPosition = new Dictionary<string, Dictionary<string, List<Vector3>>>();
    /// <summary>
    /// Keyed by controller name, then animation name; each inner list is one frame, holding the
    /// world positions of the markers sphere0 to sphere2 in that order.
    /// </summary>
    public Dictionary<string, Dictionary<string,List<List<Vector3>>>> dicAnimCol = new Dictionary<string, Dictionary<string, List<List<Vector3>>>>();
    /// <summary>
    /// Keyed by controller name: the radius of every SphereCollider in GetComponentsInChildren
    /// order, including colliders beyond the three sampled markers.
    /// </summary>
    public Dictionary<string, List<float>> dicAnimColSize = new Dictionary<string, List<float>>();
    /// <summary>
    /// Keyed by controller name, then animation name: the value of the controller's float parameter
    /// &lt;name&gt;Length, read as seconds when frames are counted.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> dicAnimLength = new Dictionary<string, Dictionary<string, float>>();

    /// <summary>
    /// Keyed by lower-cased prefab file name: per-frame collider positions after ClutEffect has
    /// dropped the trailing frames in which nothing moves.
    /// </summary>
    public Dictionary<string, List<List<Vector3>>> dicEffectCol = new Dictionary<string, List<List<Vector3>>>();
    public Dictionary<string, List<float>> dicEffectColSize = new Dictionary<string, List<float>>();
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Recursively appends the Assets-relative paths of files matching strPattern under dirPath,
    /// recursing into subfolders before adding the folder's own files, so deeper files come first
    /// in lFile. Subfolders whose name contains "build" are skipped entirely. A missing directory
    /// is swallowed by the catch and adds nothing; any other exception reaches the caller.
    /// </summary>
    public void FindFile(string dirPath, string strPattern, List<string> lFile)
    {
        DirectoryInfo dir = new DirectoryInfo(dirPath);
        try
        {
            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                // 如果文件夹的名称是build，将会略过该文件夹的文件和文件夹的查找，不循环遍历，提速
                if (d.Name.IndexOf("build") == -1)
                    FindFile(d.FullName, strPattern, lFile);
            }
            foreach (FileInfo f in dir.GetFiles(strPattern))
            {
                // The substring checks are case-sensitive. Inside a path containing "hero", only
                // files whose name contains "full" are kept, so .../hero/a_full.prefab is kept and
                // .../hero/a.prefab is not. Paths without "hero" are always kept.
                if (f.FullName.IndexOf("hero") != -1)
                {
                    if (f.Name.IndexOf("full") != -1)
                    {
                        // The path is cut at the first "Assets", so
                        // /proj/Assets/character/x.prefab becomes Assets/character/x.prefab, the
                        // form LoadAssetAtPath takes. A path without "Assets" gives Substring(-1,
                        // …), which throws ArgumentOutOfRangeException.
                        int pos = f.FullName.IndexOf("Assets");
                        String path = f.FullName.Substring(pos, f.FullName.Length - pos);
                        lFile.Add(path);
                    }
                }
                else
                {
                    int pos = f.FullName.IndexOf("Assets");
                    String path = f.FullName.Substring(pos, f.FullName.Length - pos);
                    lFile.Add(path);
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
        }

    }
    /// <summary>
    /// Rebuilds dicAnimCol from AnimCollider.dat as StartClutAnim writes it: a 32-bit payload
    /// length, then models, animations, frames and points in nested count-prefixed order. Only the
    /// collider section is read, and the cast-position section after it is left unread. Add throws
    /// on a model name already in dicAnimCol, because the table is not cleared here.
    /// </summary>
    [ContextMenu("ReadClutAnim")]
    public void ReadClutAnim()
    {
        // The finally block closes the file, but exceptions such as a missing file still propagate
        // to the caller.
        Stream fs = new FileStream(Application.dataPath + "/AnimCollider.dat", FileMode.Open, FileAccess.Read);
        try
        {
        BinaryReader r = new BinaryReader(fs);
        int iLen = r.ReadInt32();
        // Taking exactly iLen bytes drops any trailing bytes that the writer stored after the
        // payload from the MemoryStream buffer.
        byte[] bytes = r.ReadBytes(iLen);

        MemoryStream ms = new MemoryStream();
        BinaryReader binaryRead = new BinaryReader(ms);
        ms.Write(bytes, 0, bytes.Length);
        // The rewind is required: after Write the position sits at the end, and the first
        // ReadInt32 would hit end of stream.
        ms.Seek(0, SeekOrigin.Begin);

        int iModelCount = binaryRead.ReadInt32();
        for (int i = 0; i < iModelCount; i++)
        {
            // ReadString matches BinaryWriter.Write(string): a 7-bit encoded byte length followed
            // by UTF-8 bytes.
            String strModelName = binaryRead.ReadString();
            int iAnimCount = binaryRead.ReadInt32();
            Dictionary<String, List<List<Vector3>>> dAnimCol = new Dictionary<String, List<List<Vector3>>>();
            for (int j = 0; j < iAnimCount; j++)
            {
                String strAnimName = binaryRead.ReadString();
                int iFrameCount = binaryRead.ReadInt32();
                List < List < Vector3 >> lFrame = new List<List<Vector3>>();
                for (int k = 0; k < iFrameCount; k++)
                {
                    // Each frame carries its own point count, so frames may hold different numbers
                    // of points, for example when ClutAnim found fewer than three markers.
                    int iPointCount = binaryRead.ReadInt32();
                    List<Vector3> lVectors = new List<Vector3>();
                    for (int l = 0; l < iPointCount;l++ )
                    {
                        Vector3 vector3; vector3.x = 0; vector3.y = 0; vector3.z = 0;
                        vector3.x = binaryRead.ReadSingle();
                        vector3.y = binaryRead.ReadSingle();
                        vector3.z = binaryRead.ReadSingle();
                        lVectors.Add(vector3);
                    }
                    lFrame.Add(lVectors);
                }
                dAnimCol.Add(strAnimName, lFrame);
            }
            dicAnimCol.Add(strModelName, dAnimCol);
        }
        }
        finally
        {
        fs.Close();
        }

    }

    /// <summary>
    /// Character bake: finds prefabs under Assets/character and, for each one with an Animator and
    /// at least one SphereCollider, records per-frame marker positions for eight reaction
    /// animations, root-bone positions for six attack animations and all fourteen length
    /// parameters, keyed by controller name. It then writes animcollider.xml and AnimCollider.dat.
    /// Errors during writing are caught and logged; errors during sampling are not caught and stop
    /// the run.
    /// </summary>
    [ContextMenu("StartClutAnim")]
    public void StartClutAnim()
    {
        List<String> lArray = new List<String>();
        try
        {
            String root = Application.dataPath + "/character";
            FindFile(root, "*.prefab", lArray);
            Debug.Log("Find File " + lArray.Count);
        }
        catch (DirectoryNotFoundException)
        {
            Debug.Log("The path encapsulated in the Directory object does not exist.");
        }
        dicAnimCol.Clear();
        dicSkillCastPosition.Clear();
        dicAnimLength.Clear();
        dicAnimColSize.Clear();
        int iCount = 0;
        foreach (String strArray in lArray)
        {
            // Each instance is parented to this object and moved to the world origin before
            // sampling.
            UnityEngine.Object pref = Resources.LoadAssetAtPath(strArray, typeof(GameObject));
            GameObject gameObject = (GameObject)Instantiate(pref);
            gameObject.transform.parent = transform;
            gameObject.transform.position =new Vector3(0,0,0);
            Animator an = gameObject.GetComponent<Animator>();
            SphereCollider[] cols = gameObject.GetComponentsInChildren<SphereCollider>();
            // A prefab without an Animator on its root or without any SphereCollider is
            // instantiated and destroyed again, and nothing is recorded for it.
            if (an != null && cols.Length > 0)
            {
                GameObject fatherRenderGameObject = cols[0].gameObject;
                // The marker spheres go under each collider's own transform, placed at its
                // centre. Their world positions are what ClutAnim samples, and they are destroyed
                // with the prefab instance once this prefab is done.
                GameObject faColRender = new GameObject("tempcolrender");
                // faColRender takes the first collider's local position and rotation under that
                // collider's parent. It is destroyed once this prefab's data is collected.
                faColRender.transform.parent = fatherRenderGameObject.transform.parent;
                 faColRender.transform.localPosition = fatherRenderGameObject.transform.localPosition;
                faColRender.transform.localRotation = fatherRenderGameObject.transform.localRotation;
               

                int i=0;
                List<float> lSize = new List<float>();
                // Radius i lines up with marker sphere<i>, but ClutAnim reads only sphere0 to
                // sphere2, so radii beyond the third have no sampled positions.
                foreach (SphereCollider col in cols)
                {
                    lSize.Add(col.radius);
                    col.gameObject.layer = LayerMask.NameToLayer("TargetCollider");
                    GameObject tempSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    tempSphere.transform.parent = col.transform;
                    tempSphere.transform.localPosition = col.center;
                    // Scale is the diameter because the primitive sphere has radius 0.5. A
                    // collider radius of 0.3 gives scale 0.6, so the marker matches the collider's
                    // size.
                    tempSphere.transform.localScale = new Vector3(col.radius * 2, col.radius * 2, col.radius * 2);
                    tempSphere.name = "sphere" + i;
                    // sharedMaterial is the material asset the primitives share, so this colour
                    // applies to every object using it, not only to this marker.
                    tempSphere.GetComponent<Renderer>().sharedMaterial.color = new Color(1f, 0f, 1f);
                  
                    // Removes the SphereCollider that CreatePrimitive attaches. The marker is
                    // looked up by name, which returns the first active object named sphere<i> in
                    // the scene.
                    DestroyImmediate(GameObject.Find(tempSphere.name).GetComponent<SphereCollider>());
                    i++;
                }

                Dictionary<String, List<List<Vector3>>> dAnimCol = new Dictionary<String, List<List<Vector3>>>();
                Dictionary<String, float> dAnimLength = new Dictionary<string, float>();
                // Each name needs a float parameter <name>Length on the controller. A length of 0
                // gives zero frames and an empty frame list for that animation.
                String[] animNames = new String[] { "idle", "fly", "fall", "down", "floor", "up", "hurt", "float" };
                foreach (String str in animNames)
                {
                    dAnimCol.Add(str, ClutAnim(str, an));
                }

                // These fourteen entries cover every animation name that the XML writer later
                // looks up in dicAnimLength, in both the collider and the cast sections.
                dAnimLength.Add("idle",an.GetFloat("idleLength"));
                dAnimLength.Add("fly", an.GetFloat("flyLength"));
                dAnimLength.Add("fall", an.GetFloat("fallLength"));
                dAnimLength.Add("down", an.GetFloat("downLength"));
                dAnimLength.Add("floor", an.GetFloat("floorLength"));
                dAnimLength.Add("up", an.GetFloat("upLength"));
                dAnimLength.Add("hurt", an.GetFloat("hurtLength"));
                dAnimLength.Add("float", an.GetFloat("floatLength"));

                dAnimLength.Add("attack1", an.GetFloat("attack1Length"));
                dAnimLength.Add("attack2", an.GetFloat("attack2Length"));
                dAnimLength.Add("attack3", an.GetFloat("attack3Length"));
                dAnimLength.Add("xpattack", an.GetFloat("xpattackLength"));
                dAnimLength.Add("skill", an.GetFloat("skillLength"));
                dAnimLength.Add("xpcast", an.GetFloat("xpcastLength"));

                // All four tables use the controller name as key. Two prefabs sharing a controller
                // make Add throw here, outside the write try block.
                dicAnimLength.Add(an.runtimeAnimatorController.name,dAnimLength);

                dicAnimCol.Add(an.runtimeAnimatorController.name, dAnimCol);

                dicAnimColSize.Add(an.runtimeAnimatorController.name, lSize);

                Dictionary<String, List<Vector3>> dSkillCast = new Dictionary<String, List<Vector3>>();
                // For attack names the code records the root bone's position per frame rather than
                // collider markers.
                String[] skillCastPosition = new String[]{"attack1","attack2","attack3","xpattack","skill","xpcast"};
                foreach (String str in skillCastPosition)
                {
                    dSkillCast.Add(str, ClutSkillCast(str, an));
                }
                dicSkillCastPosition.Add(an.runtimeAnimatorController.name, dSkillCast);

                iCount++;
                DestroyImmediate(faColRender);
            }
            DestroyImmediate(gameObject);
        }

        Debug.Log("ClutAnim " + dicAnimCol.Count);
        Debug.Log("ClutSkillCast " + dicSkillCastPosition.Count);
        try
        {
            String xmlPath = Application.dataPath + "/animcollider.xml";
            StringBuilder strBuilderXml = new StringBuilder();
            // new UTF8Encoding() writes no byte order mark, and false overwrites any existing
            // file.
            StreamWriter textWriter = new StreamWriter(xmlPath, false, new UTF8Encoding());
            // SecurityElement acts as a small XML builder. Root holds Collider (per model: Radius
            // sizes, then Anim elements with indexed Frame children holding Sphere points) and
            // CastPosition (per model: Anim elements with one Frame point per sampled frame).
            System.Security.SecurityElement root = new System.Security.SecurityElement("Root");
            SecurityElement collider = new SecurityElement("Collider");
            foreach (KeyValuePair<String, Dictionary<String, List<List<Vector3>>>> animcolliders in dicAnimCol)
            {
                SecurityElement model = new SecurityElement("Model");
                model.AddAttribute("Name", animcolliders.Key);
                collider.AddChild(model);

                SecurityElement modelRadius = new SecurityElement("Radius");
                model.AddChild(modelRadius);
                foreach (float fSize in dicAnimColSize[animcolliders.Key])
                {
                    SecurityElement radiusSize = new SecurityElement("Size");
                    radiusSize.AddAttribute("Value", fSize.ToString("G"));
                    modelRadius.AddChild(radiusSize);
                }

                foreach (KeyValuePair<String, List<List<Vector3>>> anims in animcolliders.Value)
                {
                    SecurityElement anim = new SecurityElement("Anim");
                    anim.AddAttribute("Name", anims.Key);
                    anim.AddAttribute("Length", dicAnimLength[animcolliders.Key][anims.Key].ToString("G"));
                    model.AddChild(anim);
                    int iFrame = 0;
                    foreach (List<Vector3> vectors in anims.Value)
                    {
                        SecurityElement frame = new SecurityElement("Frame");
                        // Value is the zero-based frame index; frame i matches playback time i ×
                        // 0.033 s in ClutAnim.
                        frame.AddAttribute("Value", iFrame.ToString());
                        anim.AddChild(frame);
                        iFrame++;
                        foreach (Vector3 vector in vectors)
                        {
                            SecurityElement sphere = new SecurityElement("Sphere");
                            sphere.AddAttribute("X", vector.x.ToString("G"));
                            sphere.AddAttribute("Y", vector.y.ToString("G"));
                            sphere.AddAttribute("Z", vector.z.ToString("G"));
                            frame.AddChild(sphere);
                        }
                    }
                }
            }

            SecurityElement posElement = new SecurityElement("CastPosition");
            foreach (KeyValuePair<String, Dictionary<String, List<Vector3>>> movecasts in dicSkillCastPosition)
            {
            	SecurityElement model = new SecurityElement("Model");
            	model.AddAttribute("Name",movecasts.Key);
            	posElement.AddChild(model);
            	foreach(KeyValuePair<String, List<Vector3>> anims in movecasts.Value)
            	{
                	SecurityElement element = new SecurityElement("Anim");
                	element.AddAttribute("Name", anims.Key);
                	element.AddAttribute("Length", dicAnimLength[movecasts.Key][anims.Key].ToString("G"));
                	model.AddChild(element);
                	foreach (Vector3 vector in anims.Value)
                	{
                    	SecurityElement sphere = new SecurityElement("Frame");
                    	sphere.AddAttribute("X", vector.x.ToString("G"));
                    	sphere.AddAttribute("Y", vector.y.ToString("G"));
                    	sphere.AddAttribute("Z", vector.z.ToString("G"));
                    	element.AddChild(sphere);
                	}
				}
            }

            root.AddChild(collider);
            root.AddChild(posElement);
            // Append(object) calls SecurityElement.ToString, which renders the whole tree as XML
            // text.
            strBuilderXml.Append(root);
            textWriter.Write(strBuilderXml.ToString());
            textWriter.Close();
            textWriter.Close();

            String path = Application.dataPath + "/AnimCollider.dat";
            // memoryStream is the file stream for AnimCollider.dat. The payload is built in ms
            // first so that its byte length can be written ahead of it.
            FileStream memoryStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            // Layout read back by ReadClutAnim: model count; per model its name and animation
            // count; per animation its name and frame count; per frame a point count and then x,
            // y, z floats.
            writer.Write(dicAnimCol.Count);
            foreach (KeyValuePair<String, Dictionary<String, List<List<Vector3>>>> animcolliders in dicAnimCol)
            {
                writer.Write(animcolliders.Key);
                writer.Write(animcolliders.Value.Count);

                foreach (KeyValuePair<String, List<List<Vector3>>> anims in animcolliders.Value)
                {
                    writer.Write(anims.Key);
                    writer.Write(anims.Value.Count);
                    foreach (List<Vector3> vectors in anims.Value)
                    {
                        
                        writer.Write(vectors.Count);
                        foreach (Vector3 vector in vectors)
                        {
                            writer.Write(vector.x);
                            writer.Write(vector.y);
                            writer.Write(vector.z);
                        }
                    }
                }
            }
            //skill cast pos
            writer.Write(dicSkillCastPosition.Count);
            // Second section: model count; per model its name and attack count; per attack its
            // name, position count and x, y, z floats for each position.
            foreach (KeyValuePair<String, Dictionary<String,List<Vector3>>> movecasts in dicSkillCastPosition)
            {
                writer.Write(movecasts.Key);
                writer.Write(movecasts.Value.Count);
                foreach (KeyValuePair<String, List<Vector3>> anims in movecasts.Value)
            	{
            	 	 writer.Write(anims.Key);
                	 writer.Write(anims.Value.Count);
                	foreach (Vector3 vector in anims.Value)
                	{
                    	writer.Write(vector.x);
                    	writer.Write(vector.y);
                    	writer.Write(vector.z);
                	}
            	}
            }
            // s is the real payload size. GetBuffer returns the whole internal array, which can be
            // longer than s, so readers must take only s bytes after the prefix. Closing w also
            // closes the file stream.
            int s = (int)ms.Length;
            BinaryWriter w = new BinaryWriter(memoryStream);
            w.Write(s);
            w.Write(ms.GetBuffer());
            w.Close();

            
            
        }
        catch (System.Exception )
        {
            Debug.Log("AnimCollider Write Exception");
        }
    }

    /// <summary>
    /// Records the animation once, then replays the recording to sample marker positions at 0.033 s
    /// steps. The frame count is length / 0.033, truncated: a length of 1.0 gives 30 frames,
    /// recorded with 29 updates and sampled at 0, 0.033 … 0.957 s. idle is forced to one frame, a
    /// single sample at time 0.
    /// </summary>
    public List<List<Vector3>> ClutAnim(String strAnimName, Animator _an)
    {
        List<List<Vector3>> lsAllChildrenCollider = new List<List<Vector3>>();
        int iFrame =(int)(_an.GetFloat(strAnimName+"Length") / 0.033f);
        iFrame = ( strAnimName == "idle")  ? 1:iFrame;
        // Rebind resets the Animator so each animation starts fresh. StopPlayback ends the
        // playback mode left on by the previous call before a new recording starts.
        _an.Rebind();
        _an.StopPlayback();
        _an.recorderStartTime = 0;
        // Layer -1 plays the first state with this name found on any layer.
        _an.Play(strAnimName , -1);
        _an.StartRecording(iFrame);
        // The loop advances iFrame - 1 steps of 0.033 s, so the recording reaches (iFrame - 1) ×
        // 0.033 s, the last time sampled below.
        for(int j=0;j<iFrame-1;j++){
            _an.Update(0.033f);
        }
        _an.StopRecording();
        _an.StartPlayback();
        for (int i = 0; i < iFrame; i++)
        {
            // Setting playbackTime and calling Update(0) applies the recorded pose at that time
            // without moving time forward.
            _an.playbackTime = i * 0.033f;
            _an.Update(0);
            List<Vector3> lsSpideres = new List<Vector3>();
            // GameObject.Find searches the whole scene by name, so the results depend on the
            // current prefab's markers being the only active objects with these names.
            GameObject sphere0 = GameObject.Find("sphere0");
            GameObject sphere1 = GameObject.Find("sphere1");
            GameObject sphere2 = GameObject.Find("sphere2");
            if (sphere0 != null)
            {
                Vector3 pos = sphere0.transform.position;
                lsSpideres.Add(new Vector3(pos.x, pos.y, pos.z));
            }
            if (sphere1 != null)
            {
                Vector3 pos = sphere1.transform.position;
                lsSpideres.Add(new Vector3(pos.x, pos.y, pos.z));
            }
            if (sphere2 != null)
            {
                Vector3 pos = sphere2.transform.position;
                lsSpideres.Add(new Vector3(pos.x, pos.y, pos.z));
            }

            lsAllChildrenCollider.Add(lsSpideres);
        }
        return lsAllChildrenCollider;
    }

    //动作施放点获取

    public List<Vector3> ClutSkillCast(String strAnimName ,Animator _an)
    {
         
        // Root bone: the first transform named Bip001 or Bip01 in depth-first order from the
        // Animator's object. Without one, the method returns an empty list, and the XML and binary
        // files get an entry with no positions.
        Transform[] allChildren = _an.GetComponentsInChildren<Transform>();
        Transform bonetransform=null;
        foreach(Transform face in allChildren)
        {
            if(face.name.Equals("Bip001")||face.name.Equals("Bip01"))
            {
                bonetransform=face;
                break;
            }
        }
        List<Vector3> lsAllChildrenMoveCast = new List<Vector3>();
        if(bonetransform==null)
        {
            return lsAllChildrenMoveCast;
        }
        // Frames are counted and recorded as in ClutAnim: attack1Length 0.5 gives 15 frames,
        // sampled from 0 to 0.462 s.
        int iFrame =(int)(_an.GetFloat(strAnimName+  "Length") / 0.033f);
        iFrame = ( strAnimName == "idle")  ? 1:iFrame;
        // movecast is set both before Rebind and after Play, so it is true when recording starts.
        // Nothing here sets it back to false.
        _an.SetBool("movecast", true);
        _an.Rebind();
        _an.StopPlayback();
        _an.recorderStartTime = 0;
        _an.Play(strAnimName , -1);
        _an.SetBool("movecast", true);
        _an.StartRecording(iFrame);
        for(int j=0;j<iFrame-1;j++){
            _an.Update(0.033f);
        }
        _an.StopRecording();
        _an.StartPlayback();
        for (int i = 0; i < iFrame; i++)
        {
            _an.playbackTime = i * 0.033f;
            _an.Update(0);
            // position is a Vector3 struct, so each entry is a copy of the bone's world position
            // at that frame.
            lsAllChildrenMoveCast.Add(bonetransform.position);
        }
     
       
        return lsAllChildrenMoveCast;
    }
    /// <summary>
    /// Effect bake: gathers prefabs from sfx/skill/character and sfx/skill/fashi and, for each one
    /// with an Animator or Animation and at least one SphereCollider, stores radii and trimmed
    /// per-frame collider positions. Results go to effectcollider.xml and EffectCollider.dat in
    /// Assets, and both files are then copied, overwriting, to two further paths relative to the
    /// project. An exception while writing or copying is logged and ends that stage, and files
    /// already written stay in place.
    /// </summary>
    [ContextMenu("StartClutEffect")]
    public void StartClutEffect()
    {
        List<String> lArray = new List<String>();
        try
        {
            String root1 = Application.dataPath + "/sfx/skill/character";
            FindFile(root1, "*.prefab", lArray);
        
            Debug.Log("Find File " + lArray.Count);

            String root2 = Application.dataPath + "/sfx/skill/fashi";
            FindFile(root2, "*.prefab", lArray);

            Debug.Log("Find File1 " + lArray.Count);
            

        }
        catch (DirectoryNotFoundException)
        {
            Debug.Log("The path encapsulated in the Directory object does not exist.");
        }
        dicEffectCol.Clear();
        dicEffectColSize.Clear();
        int iCount = 0;
        foreach (String strArray in lArray)
        {
            UnityEngine.Object pref = Resources.LoadAssetAtPath(strArray, typeof(GameObject));
            // Here, unlike StartClutAnim, paths that fail to load are skipped.
            if (pref == null) continue;
            // The effect key is the lower-cased file name without ".prefab". Two prefabs with the
            // same name in different folders make Add throw.
            String strSfxPrefab = Path.GetFileNameWithoutExtension(strArray).ToLower();
            
            GameObject gameObject = (GameObject)Instantiate(pref);
            gameObject.transform.parent = transform;
            gameObject.transform.position = new Vector3(0, 0, 0);
            Animator[] aniAnimators = gameObject.GetComponentsInChildren<Animator>();
            Animation[] aniAnimations = gameObject.GetComponentsInChildren<Animation>();

            // The same array feeds the radius list and each frame's positions in ClutEffect, so
            // index i refers to the same collider in both.
            SphereCollider[] spherecol = gameObject.GetComponentsInChildren<SphereCollider>();
            if (aniAnimators.Length > 0 || aniAnimations.Length > 0)
            {
                if (spherecol.Length > 0)
                {
                    List<float> lSize = new List<float>();
                    foreach (SphereCollider col in spherecol)
                    {
                        lSize.Add(col.radius);
                    }
                    dicEffectColSize.Add(strSfxPrefab , lSize);
                    dicEffectCol.Add(strSfxPrefab, ClutEffect(aniAnimators, aniAnimations, spherecol));

                    iCount++;
                    
                }
            }
            DestroyImmediate(gameObject);
        }

        Debug.Log("ClutEffect " + dicEffectCol.Count);
        try
        {
            String xmlPath = Application.dataPath + "/effectcollider.xml";
            // xmlPath1 and xmlPath2 are only copy targets; the XML is written once to xmlPath and
            // copied after the binary file is complete.
            String xmlPath1 = Application.dataPath + "/../../GameWindows/Data/config/effectcollider.xml";
            String xmlPath2 = Application.dataPath + "/../config/effectcollider.xml";
            // StreamWriter(path) overwrites and uses UTF-8 without a byte order mark. The root
            // element here is lower-case "root", and Effect elements sit directly under it.
            StreamWriter textWriter = new StreamWriter(xmlPath);
            System.Security.SecurityElement root = new System.Security.SecurityElement("root");
            foreach (KeyValuePair<String, List<List<Vector3>>> effectcolliders in dicEffectCol)
            {
                SecurityElement effect = new SecurityElement("Effect");
                effect.AddAttribute("Name", effectcolliders.Key);
                root.AddChild(effect);
                SecurityElement effectRadius = new SecurityElement("Radius");
                effect.AddChild(effectRadius);
                foreach (float fSize in dicEffectColSize[effectcolliders.Key])
                {
                    SecurityElement radiusSize = new SecurityElement("Size");
                    radiusSize.AddAttribute("Value", fSize.ToString("G"));
                    effectRadius.AddChild(radiusSize);
                }
                int iFrame = 0;
                foreach (List<Vector3> vectors in effectcolliders.Value)
                {
                    SecurityElement frame = new SecurityElement("Frame");
                    frame.AddAttribute("Value", iFrame.ToString());
                    effect.AddChild(frame);
                    iFrame++;
                    foreach (Vector3 vector in vectors)
                    {
                        SecurityElement sphere = new SecurityElement("Sphere");
                        sphere.AddAttribute("X", vector.x.ToString("G"));
                        sphere.AddAttribute("Y", vector.y.ToString("G"));
                        sphere.AddAttribute("Z", vector.z.ToString("G"));
                        frame.AddChild(sphere);
                    }
                }
            }

            textWriter.Write(root.ToString());
            textWriter.Close();
            // The .dat names are those the game reads (Client: config/EffectCollider.dat).
            String path = Application.dataPath + "/EffectCollider.dat";
            String path1 = Application.dataPath + "/../../GameWindows/Data/config/EffectCollider.dat";
            String path2 = Application.dataPath + "/../config/EffectCollider.dat";
            FileStream memoryStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            // Per effect: name, frame count, then each frame's point count and x, y, z floats,
            // then radius count and radii. Unlike AnimCollider.dat, the radii are stored in the
            // binary file as well.
            writer.Write(dicEffectCol.Count);
            foreach (KeyValuePair<String, List<List<Vector3>>> effectcolliders in dicEffectCol)
            {
                writer.Write(effectcolliders.Key);
                writer.Write(effectcolliders.Value.Count);
                foreach (List<Vector3> vectors in effectcolliders.Value)
                {
                    writer.Write(vectors.Count);
                    foreach (Vector3 vector in vectors)
                    {
                        writer.Write(vector.x);
                        writer.Write(vector.y);
                        writer.Write(vector.z);
                    }
                }
                writer.Write(dicEffectColSize[effectcolliders.Key].Count);
                foreach (float fSize in dicEffectColSize[effectcolliders.Key])
                {
                    writer.Write(fSize);
                }
            }

            // Same length-prefix scheme as AnimCollider.dat: real size first, followed by the
            // whole buffer.
            int s = (int)ms.Length;
            BinaryWriter w = new BinaryWriter(memoryStream);
            w.Write(s);
            w.Write(ms.GetBuffer());
            w.Close();
            //文件同步迭代
            File.Copy(xmlPath, xmlPath1, true);
            File.Copy(xmlPath, xmlPath2, true);
            // The XML copies run before the binary copies, so if a target directory is missing the
            // later copies are skipped by the exception and the catch below.
            File.Copy(path, path1, true);
            File.Copy(path, path2, true);
        }
        catch (System.Exception)
        {
            Debug.Log("EffectCollider Write Exception");
        }
    }

    /// <summary>
    /// Samples the world positions of all given colliders over the longest animation among the
    /// Animators and legacy Animation components, then drops the trailing frames in which nothing
    /// moves. Positions are the collider transforms' positions, without the collider's center
    /// offset.
    /// </summary>
    public List<List<Vector3>> ClutEffect(Animator[] _animators ,  Animation[] _animations , SphereCollider[] spherecol )
    {
        List<List<Vector3>> lsAllChildrenCollider = new List<List<Vector3>>();
        int iFrame = 0;
        List<float> liAnimLen=new List<float>();
        foreach (Animator an in _animators)
        {
            // One 0.33 s update lets GetCurrentAnimatorStateInfo report the default state's
            // length. liAnimLen keeps these lengths in _animators order for the clamping below.
            an.Update(0.33f);
            AnimatorStateInfo info = an.GetCurrentAnimatorStateInfo(0);
            // iFrame is the longest length across all components: lengths 0.5 and 1.0 give max(15,
            // 30) = 30 frames.
            iFrame = Mathf.Max((int)(info.length / 0.033f), iFrame);
            liAnimLen.Add(info.length);
        }
        foreach (Animation an in _animations)
        {
            an.Play();
            foreach (AnimationState state in an)
            {
                iFrame = Mathf.Max((int)(state.length / 0.033f), iFrame);
            }
        }
       
        foreach (Animator an in _animators)
        {
            an.Rebind();
            an.StopPlayback();
            an.recorderStartTime = 0;
            // Unlike ClutAnim, each Animator is recorded for a full iFrame steps and no state is
            // played explicitly, so its default state runs.
            an.StartRecording(iFrame);
            for (int j = 0; j < iFrame; j++)
            {
                an.Update(0.033f);
            }
            an.StopRecording();
            an.StartPlayback();
        }
        for (int i = 0; i < iFrame; i++)
        {
            int n=0;
            foreach (Animator an in _animators)
            {
                // Clamping holds shorter Animators at their own length: with lengths 0.5 and 1.0,
                // the first stays at 0.5 s from frame 16 (0.528 s) onward while the second keeps
                // moving.
                an.playbackTime = Mathf.Min(i * 0.033f , liAnimLen[n]);
                an.Update(0);
                n++;
            }
            foreach (Animation ani in _animations)
            {
                foreach (AnimationState state in ani)
                {
                    // Legacy states are not clamped. Sample applies the pose for the times just
                    // set immediately.
                    state.time = i * 0.033f;
                }
                ani.Sample();
            }

             List<Vector3> lsSpideres = new List<Vector3>();
             foreach (SphereCollider col in spherecol)
             {
                lsSpideres.Add(col.transform.position);
             }
             lsAllChildrenCollider.Add(lsSpideres);
        }

        XDebug.Log(iFrame);
        // With zero frames the list is empty, and this index throws.
        List<Vector3> lsFinalPos = lsAllChildrenCollider[lsAllChildrenCollider.Count - 1];
        int iRealFrame = 0;
        // Scans back from the second-last frame for the last frame that differs from the final
        // one. Vector3 != uses Unity's approximate comparison, so tiny differences count as equal.
        // Example: with 10 frames where frames 6 to 9 match frame 9 and frame 5 differs,
        // iRealFrame becomes 5.
        for (int i = lsAllChildrenCollider.Count - 2; i >= 0; i--)
        {
            List<Vector3> lsPos = lsAllChildrenCollider[i];
            bool bEq = true;
            for (int j = 0; j < lsFinalPos.Count; j++)
            {
                if (lsFinalPos[j] != lsPos[j])
                {
                    bEq = false;
                    break;
                }
            }

            if (!bEq)
            {
                iRealFrame = i;
                break;
            }
        }

        // Keeps frames 0 to iRealFrame + 1, including the first frame of the final pose: the
        // example keeps 7 frames, 0 to 6. If no frame differs, iRealFrame stays 0 and two frames
        // remain, or one if only one was sampled.
        int iKeep = Mathf.Min(iRealFrame + 2, lsAllChildrenCollider.Count);
        lsAllChildrenCollider.RemoveRange(iKeep , lsAllChildrenCollider.Count- iKeep);
        return lsAllChildrenCollider;
    }
}
