/*
 * Spawns a character from the Base prefab, merges the skinned meshes of the Hair and Armour
 * prefabs onto it, attaches the Weapon prefab to a bone chosen by character class, then walks it
 * to clicked points with a following camera. Awake sets the spawn point and first target. Start
 * builds the camera rig, instantiates Base, then calls Generate followed by Attach. After that,
 * m_Transform points at the spawned copy rather than this object. FixedUpdate turns mouse clicks
 * into m_TargetPos, moves on the XZ plane and crossfades "run" or "idle" on body and weapon.
 * LateUpdate keeps the camera pivot on the character.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class TestAvatar : MonoBehaviour
{
    /// <summary>
    /// Units per second, applied along the character's facing in FixedUpdate.
    /// </summary>
    public float MoveSpeed = 2;
    private Vector3 m_TargetPos;

    /// <summary>
    /// Pitch in degrees given to the camera pivot. The camera hangs CameraDistance back along the
    /// pivot's local -Z, so with 48 and 5 it sits about 3.8 above and 3.3 behind the character.
    /// </summary>
    private float CameraAngle = 48;
    private float CameraHeight = 0.1f;
    public float CameraDistance = 5.0f;

    private GameObject m_CameraAssistPoint;

    private Camera m_Camera;

    private GameObject m_BaseObject;

	public GameObject Base;
    public GameObject Hair;
    public GameObject Armour;
	public GameObject Weapon;

    /// <summary>
    /// Starts as this object's transform and is replaced by the spawned Base copy in Start. If Base
    /// is null, this object itself is moved and followed.
    /// </summary>
    private Transform m_Transform;

    /// <summary>
    /// Filled by AddAvatar and read by Generate, which clears all three lists before each build.
    /// </summary>
    private List<CombineInstance> m_CombineInstances = new List<CombineInstance>();

    private List<Material> m_Materials = new List<Material>();

    private List<Transform> m_Bones = new List<Transform>();

    /// <summary>
    /// Indexed by the 0 to 5 value from GetAttachBone and resolved as a path under the spawned base
    /// object.
    /// </summary>
    public static string[] WeaponMaleBoneName = new string[]
    {
		"Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon_l", //战士	
		"Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon_r", //战士
		"Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon_r", //法师
		"Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon_r", //法师
		"Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon", //牧师
        "Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/weapon", //牧师
    };

    /// <summary>
    /// Set by Attach. FixedUpdate crossfades its Animation alongside the body when it has one.
    /// </summary>
    private Transform m_TransformWeapon;

    void Awake()
    {
		m_Transform = this.transform;

		m_Transform.position = new Vector3(13.0f, 8.0f, 13.0f);

        // The target starts directly below the spawn point, so the XZ distance is 0 and the
        // character idles until the first click.
        m_TargetPos = new Vector3(m_Transform.position.x, 0, m_Transform.position.z);
    }

    void Start()
    {
        m_Camera = Camera.main;

        m_CameraAssistPoint = new GameObject("CameraController");
        m_CameraAssistPoint.transform.localEulerAngles = new Vector3(CameraAngle, 0, 0);

        // Parenting the camera to the pivot lets LateUpdate move only the pivot while the pitch
        // and offset stay fixed.
        m_Camera.transform.parent = m_CameraAssistPoint.transform;
        m_Camera.transform.localPosition = new Vector3(0, CameraHeight, -CameraDistance);
        m_Camera.transform.localEulerAngles = Vector3.zero;

        if (null != Base)
        {
            m_BaseObject = Instantiate(Base, m_Transform.position, Quaternion.identity) as GameObject;
            if (null != m_BaseObject)
            {
                // From here on, movement and camera follow act on the spawned copy.
                m_Transform = m_BaseObject.transform;

                if (null != m_BaseObject.GetComponent<Rigidbody>())
                {
                    m_BaseObject.GetComponent<Rigidbody>().isKinematic = false;
                    m_BaseObject.GetComponent<Rigidbody>().useGravity = true;
                    m_BaseObject.GetComponent<Rigidbody>().freezeRotation = true;
                }

				// Generate and Attach switch this to BasedOnRenderers when Hair, Armour or Weapon
				// is set, so AlwaysAnimate remains only when none is.
				m_BaseObject.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
				
                // This empty renderer is what Generate fetches and fills with the merged mesh,
                // bones and materials.
                m_BaseObject.AddComponent<SkinnedMeshRenderer>();

                Generate();
                Attach();
            }
        }
    }


    void FixedUpdate()
    {
		// GetMouseButton is true while the button is held, so dragging keeps retargeting each
		// physics step. A ray that hits nothing within 100 units keeps the old target.
		if(Input.GetMouseButton(0))
		{
            RaycastHit hitInfo;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo, 100))
            {
                m_TargetPos = hitInfo.point;
            }
		}

		// Only X and Z are compared, so a height gap such as spawn y 8 against a ground hit at y 0
		// does not keep the character walking.
		Vector2 temp1 = new Vector2(m_Transform.position.x, m_Transform.position.z);
		Vector2 temp2 = new Vector2(m_TargetPos.x, m_TargetPos.z);
		float Dis = Vector2.Distance(temp1, temp2);
        
        // At MoveSpeed 2 and a 0.02 s fixed step, each step covers 0.04 units, which is well
        // inside the 0.1 stop radius.
        if (Dis > 0.1f)
        {
			m_Transform.LookAt(m_TargetPos);
			// Keeping only the yaw stops a target above or below from tilting the character.
			m_Transform.localEulerAngles = new Vector3(0, m_Transform.localEulerAngles.y, 0);
			
			m_Transform.Translate(Vector3.forward * Time.deltaTime * MoveSpeed);

            if (null != m_BaseObject)
            {
                m_BaseObject.GetComponent<Animation>().CrossFade("run");
                if (null != m_TransformWeapon && null != m_TransformWeapon.gameObject && 
                    null != m_TransformWeapon.gameObject.GetComponent<Animation>())
                {
                    m_TransformWeapon.gameObject.GetComponent<Animation>().CrossFade("run");
                }
            }
        }
        else
        {
            if (null != m_BaseObject)
            {
                m_BaseObject.GetComponent<Animation>().CrossFade("idle");
                if (null != m_TransformWeapon && null != m_TransformWeapon.gameObject &&
                    null != m_TransformWeapon.gameObject.GetComponent<Animation>())
                {
                    m_TransformWeapon.gameObject.GetComponent<Animation>().CrossFade("idle");
                }
            }
        }
    }

	void Update ()
	{
	}

    void LateUpdate()
    {
        // Runs after movement, so the pivot lands on this frame's character position.
        m_CameraAssistPoint.transform.position = m_Transform.position;
    }

    /// <summary>
    /// Builds one body mesh only when Hair or Armour is set. It merges their submeshes into a new
    /// Mesh. Passing false for mergeSubMeshes keeps one submesh per material slot, and false for
    /// useMatrices keeps vertices in their own mesh space.
    /// </summary>
    void Generate()
    {
        if (null != Hair || null != Armour)
        {
            m_CombineInstances.Clear();
            m_Materials.Clear();
            m_Bones.Clear();


            // Every transform under the base copy, searched by name to remap the parts' bones onto
            // this skeleton.
            Transform[] transforms = m_BaseObject.GetComponentsInChildren<Transform>();

            if (null != Hair)
            {
                AddAvatar(Hair, transforms);
            }

            if (null != Armour)
            {
                AddAvatar(Armour, transforms);
            }

            SkinnedMeshRenderer renderer = m_BaseObject.GetComponent<SkinnedMeshRenderer>();
            renderer.useLightProbes = true;	
            renderer.updateWhenOffscreen = true ;
			renderer.sharedMesh = new Mesh();
            renderer.sharedMesh.CombineMeshes(m_CombineInstances.ToArray(), false, false);
            renderer.bones = m_Bones.ToArray();
			renderer.materials = m_Materials.ToArray();

			// The body now has a renderer with a mesh, so culling can follow its visibility.
			m_BaseObject.GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
        }
    }
    
    /// <summary>
    /// Instantiates the part temporarily to read its first SkinnedMeshRenderer, including inactive
    /// children. It appends one CombineInstance per submesh, the renderer's materials, and for each
    /// of its bones the first base transform with the same name; a bone with no name match adds
    /// nothing. The copy is then destroyed.
    /// </summary>
    void AddAvatar(GameObject origin, Transform[] transforms)
    {
        if (null == origin)
        {
            return;
        }

        GameObject avatar = Instantiate(origin) as GameObject;
        
        SkinnedMeshRenderer[] renderers = avatar.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        if (null == renderers || renderers.Length <= 0)
        {
            Destroy(avatar);
            return;
        }

        SkinnedMeshRenderer renderer = renderers[0];
        if (null == renderer.sharedMesh)
        {
            Destroy(avatar);
            return;
        }
        
        // A part with 2 submeshes adds entries with subMeshIndex 0 and 1, in the same order as its
        // materials added below.
        for (int i = 0; i < renderer.sharedMesh.subMeshCount; ++i)
        {
            CombineInstance combine;
            combine = new CombineInstance();
            combine.mesh = renderer.sharedMesh;
            combine.subMeshIndex = i;

            m_CombineInstances.Add(combine);
        }
        
        m_Materials.AddRange(renderer.materials);

        foreach (Transform bname in renderer.bones)
        {
            foreach (Transform transform in transforms)
            {
                if (transform.name != bname.name)
                {
                    continue;
                }
                
                m_Bones.Add(transform);
                break;
            }
        }

        Destroy(avatar);
    }

    /// <summary>
    /// Spawns the weapon and parents it under the bone from GetAttachBone. If the prefab has a
    /// child named "weapon", only that child is moved and snapped to the bone; otherwise the whole
    /// instance is. If no bone is found, the instance stays unparented.
    /// </summary>
    void Attach()
    {
        if (null != Weapon)
        {
            GameObject weaponObj = Instantiate(Weapon) as GameObject;
            
            Transform bone = GetAttachBone();
            if (null != bone)
            {
                Transform oldTransform = bone.Find("weapon");
                if (null != oldTransform)
                {
                    // Destroy takes effect at the end of the frame, so detaching first keeps the
                    // old object out of the bone's children immediately.
                    oldTransform.parent = null;
                    Destroy(oldTransform.gameObject);
                }
                
                Transform weaponTransform = weaponObj.transform.Find("weapon");
                m_TransformWeapon = weaponTransform;
                if (null != weaponTransform)
                {
                    m_TransformWeapon = weaponTransform;

                    weaponTransform.parent = bone;
                    weaponTransform.position = bone.position;
                    weaponTransform.rotation = bone.rotation;
                }
                else
                {
                    m_TransformWeapon = weaponObj.transform;

					weaponObj.transform.parent = bone;
					weaponObj.transform.position = bone.position;
					weaponObj.transform.rotation = bone.rotation;
                }
            }


            m_BaseObject.GetComponent<Animation>().cullingType = AnimationCullingType.BasedOnRenderers;
        }
    }
    
    /// <summary>
    /// Maps the Base prefab's name to an index into WeaponMaleBoneName; an unknown name or a null
    /// Base gives 0. For example, "priest_female" gives 5, whose path ends in "weapon".
    /// </summary>
    Transform GetAttachBone()
    {
        int type = 0;

        if (null != Base)
        {
            switch (Base.name)
            {
                case "warrior_male" :
                    type = 0;
                    break;
                case "warrior_female":
                    type = 1;
                    break;
                case "magician_male":
                    type = 2;
                    break;
                case "magician_female":
                    type = 3;
                    break;
                case "priest_male":
                    type = 4;
                    break;
                case "priest_female":
                    type = 5;
                    break;
            } 
        } 

        string name = WeaponMaleBoneName[type];
        
        return m_BaseObject.transform.Find(name);
    }
}
