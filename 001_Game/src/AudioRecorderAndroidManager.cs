/*
 * Receives string messages from the Android recorder plugin and raises the matching static C#
 * events, each only when it has subscribers.
 */
using System;
using UnityEngine;
using Prime31;

public class AudioRecorderAndroidManager : AbstractManager {

	// Fired when recording failed. A string containing the error is passed along.
	public static event Action<string> startRecordingFailedEvent;

	// Fired if the stopRecording method fails. A string containing the error is passed along.
	public static event Action<string> stopRecordingFailedEvent;

	// Fired when stopRecording is called and the file is saved. An path string is passed along.
	public static event Action<string> stopRecordingFinishedEvent;

	/// <summary>
	/// Registering with the Prime31 AbstractManager base lets the native plugin reach these public
	/// methods by name.
	/// </summary>
	static AudioRecorderAndroidManager() {
		initialize( typeof( AudioRecorderAndroidManager ) );
	}


	public void startRecordingFailed( string inError ) {
		if( startRecordingFailedEvent != null )
			startRecordingFailedEvent( inError );
    }


	public void stopRecordingFailed( string error ) {
		if( stopRecordingFailedEvent != null )
			stopRecordingFailedEvent( error );
    }


	public void stopRecordingFinished( string inFilePath ) {
		if( stopRecordingFinishedEvent != null )
			stopRecordingFinishedEvent( "file://" + inFilePath );
    }

}
