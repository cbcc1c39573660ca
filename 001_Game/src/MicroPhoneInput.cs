/*
 * The voice-message input: a recording that the Android recorder plugin has finished arrives here
 * (AudioRecorderAndroidEventListener) as a file URL. It is read back as an AudioClip, kept as the
 * last recording, and handed to the script "ScriptMain" (OnMicroPhoneAudio) to send. The
 * component lives on a persistent object of its own, which also runs the read.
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

    // The last recording read back: its URL and clip (null until one is read, or when it failed).
    public string LastFileUrl { get; private set; }
    public AudioClip LastClip { get; private set; }
    public string LastError { get; private set; }

    /// <summary>
    /// Reads the recording at fileUrl ("file://" + path) and sends it on once it is loaded.
    /// </summary>
    public void SendAudioDataOnAndroid(string fileUrl)
    {
        Debug.Log("MicroPhoneInput.SendAudioDataOnAndroid " + fileUrl);
        LastFileUrl = fileUrl;
        LastClip = null;
        LastError = null;
        StartCoroutine(AudioRecorderAndroid.loadAudioFileAtPath(fileUrl, OnLoadFailed, OnLoaded));
    }

    private void OnLoadFailed(string error)
    {
        LastError = error;
        Debug.Log("MicroPhoneInput: cannot read " + LastFileUrl + ": " + error);
    }

    private void OnLoaded(AudioClip clip)
    {
        LastClip = clip;
        ScriptInstanceState.Instance.CallFunction2("ScriptMain", "OnMicroPhoneAudio", typeof(string), LastFileUrl, typeof(AudioClip), clip);
    }
}
