// Stand-in for the Unity engine: the mobile platform APIs (movies, iOS device and local
// notifications, the Android Java bridge), Profiler and UnityException. This is a desktop
// player: nothing here reaches a device; Java calls answer default values and never throw.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
    }

    public static class Profiler
    {
        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        // No movie player on the desktop: nothing is played.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie " + path + " (no movie player)");
            return false;
        }
    }

    // Devices from the oldest; Unknown (a desktop) comes first.
    public enum iPhoneGeneration
    {
        Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen,
        iPhone4, iPodTouch4Gen, iPad2Gen, iPhone4S, iPad3Gen, iPhone5, iPodTouch5Gen, iPadMini1Gen, iPad4Gen,
        iPhone5C, iPhone5S, iPadAir1, iPadMini2Gen, iPhoneUnknown = 10001, iPadUnknown, iPodTouchUnknown
    }
    public static class iPhone
    {
        public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
    }

    public enum CalendarIdentifier { GregorianCalendar, BuddhistCalendar, ChineseCalendar, HebrewCalendar, IslamicCalendar, IslamicCivilCalendar, JapaneseCalendar, RepublicOfChinaCalendar, PersianCalendar, IndianCalendar, ISO8601Calendar }
    public enum CalendarUnit { Era = 2, Year = 4, Month = 8, Day = 16, Hour = 32, Minute = 64, Second = 128, Week = 256, Weekday = 512, WeekdayOrdinal = 1024, Quarter = 2048 }

    public sealed class LocalNotification
    {
        public DateTime fireDate { get; set; }
        public CalendarUnit repeatInterval { get; set; }
        public CalendarIdentifier repeatCalendar { get; set; }
        public string alertBody { get; set; }
        public bool hasAction { get; set; } = true;
        public int applicationIconBadgeNumber { get; set; }
    }

    // No device shows notifications: scheduling does nothing.
    public static class NotificationServices
    {
        public static void ScheduleLocalNotification(LocalNotification notification) { }
    }

    // The Java side is absent: calls do nothing and answer default values; an object asked for
    // is a blank stand-in, so chained calls do not throw.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; }
        internal static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(name);
            return default(T);
        }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
