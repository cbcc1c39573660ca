/*
 * Drives an Android audio recorder plugin from static methods and loads finished recordings as
 * AudioClips. The static constructor fetches the plugin object once through the Java class's
 * static instance method. Every method returns early, or returns 0, on other platforms, so _plugin
 * is used only where it was set. The result of a stopped recording arrives through
 * AudioRecorderAndroidManager's events, not from these calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AudioRecorderAndroid   {

	private static AndroidJavaObject _plugin;

	static AudioRecorderAndroid()
	{
		if( Application.platform != RuntimePlatform.Android )
			return;

		using( var pluginClass = new AndroidJavaClass( "com.prime31.AudioRecorderPlugin" ) )
			_plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
	}


    /// <summary>
    /// The argument is the full path of the file to record into.
    /// </summary>
    public static void startRecording(string strfilePath)
    {
		if( Application.platform != RuntimePlatform.Android )
            return;
        //传入语音文件路径（完整）
        _plugin.Call("startRecording", strfilePath);
		Debug.Log("AudioRecorderAndroid.cs --> startRecording finished");
                
    }

    public static void stopRecording()
    {
		if( Application.platform != RuntimePlatform.Android )
			return;

		Debug.Log("AudioRecorderAndroid.cs --> stopRecording");
		_plugin.Call("stopRecording");
		Debug.Log("AudioRecorderAndroid.cs --> stopRecording finished");
    }

    public static void pause()
    {
		if( Application.platform != RuntimePlatform.Android )
			return;

		_plugin.Call("pause");
    }

    public static void unPause()
    {
		if( Application.platform != RuntimePlatform.Android )
			return;
		
		_plugin.Call("unPause");
    }

    public static int getMaxAmplitude()
    {
		if( Application.platform != RuntimePlatform.Android )
			return 0;

		return _plugin.Call<int>("getMaxAmplitude");
    }

    public static IEnumerator loadAudioFileAtPath(string FilePath, Action<string> onFailure, Action<AudioClip> onSuccess) {
        var Request = new WWW(FilePath);
        yield return Request;

        if (Request.error != null) {
            if (onFailure != null)
                onFailure(Request.error);
        }
        if (Request.audioClip) {
            if (onSuccess != null)
                onSuccess(Request.GetAudioClip(false));
        }
        Request.Dispose();
    }
}
