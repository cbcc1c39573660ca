// Stand-in for Prime31's TransitionKit (full-screen scene transitions): only the members the game
// calls. The transition's material and mesh sit on a persistent object and are animated frame by
// frame; drawing is plain (nothing shows). The interface TransitionKitDelegate is the project's own.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31.TransitionKit
{
    public class TransitionKit : MonoBehaviour
    {
        static TransitionKit s_instance;
        public static TransitionKit Instance
        {
            get
            {
                if (s_instance == null)
                {
                    var go = new GameObject("TransitionKit");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<TransitionKit>();
                }
                return s_instance;
            }
        }

        // What the running transition draws: its shader's material over a full-screen mesh.
        public Material material;
        public Mesh mesh;
        public Texture2D texture;
        public bool isTransitioning { get; private set; }

        Action m_onScreenObscured, m_onComplete;
        Coroutine m_run;

        // Runs the transition; onScreenObscured fires once the screen is covered (and the next
        // scene loaded), onTransitionComplete when it is revealed again. A transition still running
        // is finished first.
        public void transitionWithDelegate(TransitionKitDelegate transition, Action onScreenObscured, Action onTransitionComplete)
        {
            if (isTransitioning) { StopCoroutine(m_run); screenObscured(); Finish(); }
            isTransitioning = true;
            m_onScreenObscured = onScreenObscured;
            m_onComplete = onTransitionComplete;
            material = new Material(transition.shaderForTransition());
            mesh = transition.meshForDisplay() ?? FullScreenQuad();
            texture = transition.textureForDisplay() ?? new Texture2D(Screen.width, Screen.height);
            material.mainTexture = texture;
            (GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>()).sharedMesh = mesh;
            (GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>()).sharedMaterial = material;
            m_run = StartCoroutine(Run(transition));
        }

        IEnumerator Run(TransitionKitDelegate transition)
        {
            yield return transition.onScreenObscured(this);
            screenObscured();
            Finish();
        }

        void Finish()
        {
            isTransitioning = false;
            GetComponent<MeshRenderer>().sharedMaterial = null;
            material = null;
            Action done = m_onComplete;
            m_onComplete = null;
            done?.Invoke();
        }

        // Transitions call this when the screen is covered; only the first call counts.
        public void screenObscured()
        {
            Action a = m_onScreenObscured;
            m_onScreenObscured = null;
            a?.Invoke();
        }

        // Loads the scene unless it is already the loaded one (the game passes the scene it has
        // just loaded, to reveal it).
        public IEnumerator loadScene(string scene)
        {
            if (string.IsNullOrEmpty(scene) || scene == Application.loadedLevelName) yield break;
            yield return Application.LoadLevelAsync(scene);
        }

        // Moves the material's _Progress from 0 to 1 (or back) over the given seconds.
        public IEnumerator tickProgress(float duration, bool reverse)
        {
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                float p = t / duration;
                material.SetFloat("_Progress", reverse ? 1f - p : p);
                yield return null;
            }
            material.SetFloat("_Progress", reverse ? 0f : 1f);
        }

        static Mesh FullScreenQuad()
        {
            return new Mesh { vertices = new[] { new Vector3(-1f, -1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(1f, 1f, 0f), new Vector3(1f, -1f, 0f) } };
        }
    }

    // Fades to a colour, loads the scene, waits fadedDelay, then fades back.
    public class FadeTransition : TransitionKitDelegate
    {
        public Color fadeToColor = Color.black;
        public float duration = 0.5f;
        public float fadedDelay;
        public string nextScene;

        public Shader shaderForTransition() { return Shader.Find("TransitionKit/Fader"); }
        public Mesh meshForDisplay() { return null; }
        public Texture2D textureForDisplay() { return null; }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.material.color = fadeToColor;
            yield return transitionKit.tickProgress(duration / 2f, false);
            yield return transitionKit.loadScene(nextScene);
            transitionKit.screenObscured();
            if (fadedDelay > 0f) yield return new WaitForSeconds(fadedDelay);
            yield return transitionKit.tickProgress(duration / 2f, true);
        }
    }

    // Shows the last frame, loads the scene underneath, then blows the old frame away.
    public class WindTransition : TransitionKitDelegate
    {
        public bool useCurvedWind;
        public float maxStrength = 1f;
        public float size = 0.3f;
        public float duration = 1f;
        public string nextScene;

        public Shader shaderForTransition() { return Shader.Find(useCurvedWind ? "TransitionKit/CurvedWind" : "TransitionKit/Wind"); }
        public Mesh meshForDisplay() { return null; }
        public Texture2D textureForDisplay() { return null; }

        public IEnumerator onScreenObscured(TransitionKit transitionKit)
        {
            transitionKit.material.SetFloat("_Size", size);
            transitionKit.material.SetFloat("_WindStrength", maxStrength);
            yield return transitionKit.loadScene(nextScene);
            transitionKit.screenObscured();
            yield return transitionKit.tickProgress(duration, false);
        }
    }
}
