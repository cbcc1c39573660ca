/*
 * Exposes a native iOS audio player, linked into the app and bound with DllImport("__Internal"),
 * as static C# methods. Each wrapper checks that the game runs on iPhone; on other platforms it
 * skips the native call and returns a neutral value: an empty string, false or 0. A real player
 * can return those same values, so off iOS a caller cannot tell a stopped or silent player from an
 * absent one. The end of playback is reported separately, through AudioPlayerManager's
 * audioPlayerDidFinish event.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class AudioPlayerBinding
{
	/// <summary>
	/// "__Internal" binds to functions compiled into the iOS app itself and has no library to bind
	/// to on other platforms, which is why every public wrapper checks the platform first.
	/// </summary>
	[DllImport("__Internal")]
	private static extern string _audioPlayerPrepareToPlayFile( string filePath );


	[DllImport("__Internal")]
	private static extern string _audioPlayerPrepareToPlayFileAtPath( string filePath );


	[DllImport("__Internal")]
	private static extern bool _audioPlayerPlay();


	[DllImport("__Internal")]
	private static extern void _audioPlayerPause();


	[DllImport("__Internal")]
	private static extern void _audioPlayerStop( bool closeSession );


	[DllImport("__Internal")]
	private static extern void _audioPlayerEnableMetering( bool shouldEnable );


	[DllImport("__Internal")]
	private static extern float _audioPlayerGetPeakPower();


	[DllImport("__Internal")]
	private static extern float _audioPlayerGetAveragePower();


	[DllImport("__Internal")]
	private static extern void _audioPlayerSetVolume( float volume );


	[DllImport("__Internal")]
	private static extern float _audioPlayerGetVolume();


	[DllImport("__Internal")]
	private static extern float _audioPlayerGetDuration();


	[DllImport("__Internal")]
	private static extern float _audioPlayerGetCurrentTime();


	[DllImport("__Internal")]
	private static extern void _audioPlayerSetCurrentTime( float currentTime );


	[DllImport("__Internal")]
	private static extern void _audioPlayerSetNumberOfLoops( int numberOfLoops );


	[DllImport("__Internal")]
	private static extern void _audioPlayerSetPan( float pan );


	[DllImport("__Internal")]
	private static extern bool _audioPlayerIsPlaying();

	/// <summary>
	/// Passes the path to the native side and returns its string reply unchanged; returns an empty
	/// string off iOS.
	/// </summary>
	public static string prepareToPlayFile( string filePath )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)    
			return _audioPlayerPrepareToPlayFile( filePath );
		return string.Empty;
    }


	/// <summary>
	/// Same as prepareToPlayFile, but goes through the separate native AtPath function.
	/// </summary>
	public static string prepareToPlayFileAtPath( string filePath )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerPrepareToPlayFileAtPath( filePath );
		return string.Empty;
    }


	/// <summary>
	/// Returns the native result on iOS and false elsewhere, without starting anything.
	/// </summary>
	public static bool play()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerPlay();
		return false;
    }


	public static void pause()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			_audioPlayerPause();
	}


	/// <summary>
	/// closeSession is passed straight through to the native stop.
	/// </summary>
	public static void stop( bool closeSession )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			_audioPlayerStop( closeSession );
	}


	public static void enableMetering( bool shouldEnable )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			_audioPlayerEnableMetering( shouldEnable );
	}


	/// <summary>
	/// Peak and average power both read 0 off iOS.
	/// </summary>
	public static float getPeakPower()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerGetPeakPower();
		return 0.0f;
    }


	public static float getAveragePower()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerGetAveragePower();
		return 0.0f;
    }


	public static void setVolume( float volume )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			_audioPlayerSetVolume( volume );
	}


	public static float getVolume()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerGetVolume();
		return 0.0f;
    }


	/// <summary>
	/// Duration and current time are floats from the native player, and 0 off iOS.
	/// </summary>
	public static float getDuration()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerGetDuration();
		return 0.0f;
    }


	public static float getCurrentTime()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return _audioPlayerGetCurrentTime();
		return 0.0f;
    }


	public static void setCurrentTime( float currentTime )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			_audioPlayerSetCurrentTime( currentTime );
	}


	public static void setNumberOfLoops( int numberOfLoops )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			_audioPlayerSetNumberOfLoops( numberOfLoops );
	}


	public static void setPan( float pan )
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			_audioPlayerSetPan( pan );
	}


	/// <summary>
	/// Returns false off iOS, the same value a stopped player gives.
	/// </summary>
	public static bool isPlaying()
    {
		if (Application.platform == RuntimePlatform.IPhonePlayer)   
			return _audioPlayerIsPlaying();
		return false;
    }

}
