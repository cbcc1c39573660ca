/*
 * The voice-message input: a recording that the Android recorder plugin has finished arrives here
 * (AudioRecorderAndroidEventListener) as a file URL. It is read back as an AudioClip and handed,
 * with its own URL, to the script "ScriptMain" (OnMicroPhoneAudio) to send. The component lives
 * on a persistent object of its own, which also runs the read.
 */
using UnityEngine;

public class MicroPhoneInput : MonoBehaviour
{
    private static MicroPhoneInput s_instance;

    public static MicroPhoneInput getInstance()
    {
        if (s_instance == null)
        {
            GameObject go = new GameObject("MicroPhoneInput");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<MicroPhoneInput>();
        }
        return s_instance;
    }

    /// <summary>
    /// Reads the recording at fileUrl ("file://" + path) and sends it on once it is loaded.
    /// </summary>
    public void SendAudioDataOnAndroid(string fileUrl)
    {
        Debug.Log("MicroPhoneInput.SendAudioDataOnAndroid " + fileUrl);
        StartCoroutine(AudioRecorderAndroid.loadAudioFileAtPath(fileUrl,
            error => Debug.Log("MicroPhoneInput: cannot read " + fileUrl + ": " + error),
            clip => ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnMicroPhoneAudio", typeof(string), fileUrl, typeof(AudioClip), clip)));
    }
}
