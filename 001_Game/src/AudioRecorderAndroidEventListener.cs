/*
 * Logs the recorder's failure events and hands each finished recording's file URL to
 * MicroPhoneInput for sending.
 */
using UnityEngine;

public class AudioRecorderAndroidEventListener : MonoBehaviour {

    void Start()
    {
        XDebug.Log("AudioRecorderAndroidEventListener init ");
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static events from calling a
    /// disabled or destroyed component.
    /// </summary>
    void OnEnable()
    {
        // listen to all the events so we can log them and manage our state
		AudioRecorderAndroidManager.startRecordingFailedEvent += startRecordingFailedEvent;
		AudioRecorderAndroidManager.stopRecordingFailedEvent += stopRecordingFailedEvent;
		AudioRecorderAndroidManager.stopRecordingFinishedEvent += stopRecordingFinishedEvent;
    }

    void OnDisable()
    {
        // remove all the event handlers
		AudioRecorderAndroidManager.startRecordingFailedEvent -= startRecordingFailedEvent;
		AudioRecorderAndroidManager.stopRecordingFailedEvent -= stopRecordingFailedEvent;
		AudioRecorderAndroidManager.stopRecordingFinishedEvent -= stopRecordingFinishedEvent;
    }

	void startRecordingFailedEvent( string inError )
    {
        Debug.Log( "startRecordingFailedEvent: " + inError );
    }

	void stopRecordingFailedEvent( string inError )
    {
        Debug.Log( "stopRecordingFailedEvent: " + inError );
    }

	void stopRecordingFinishedEvent( string inFilePath )
    {
        Debug.Log( "stopRecordingFinishedEvent: " + inFilePath );
        MicroPhoneInput.getInstance().SendAudioDataOnAndroid(inFilePath);
    }

    
}
