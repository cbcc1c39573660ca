/*
 * Receives the native player's finish message and rebroadcasts the file path through a static C#
 * event.
 */
using UnityEngine;

public class AudioPlayerManager : MonoBehaviour
{
    public delegate void AudioPlayerEventHandler(string filePath);

    public static event AudioPlayerEventHandler audioPlayerDidFinish;


    #region Unity lifecycle


    /// <summary>
    /// Renaming the GameObject to the class name lets native messages addressed to
    /// "AudioPlayerManager" find it.
    /// </summary>
    void Awake()
    {
        // make sure the name is correct for when we send messages from plugins
        gameObject.name = this.GetType().ToString();
    }

    #endregion


    public void audioPlayerDidFinishPlaying(string filePath)
    {
        if (audioPlayerDidFinish != null)
            audioPlayerDidFinish(filePath);
    }
}
