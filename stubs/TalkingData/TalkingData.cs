// Stand-in for the TalkingData game analytics SDK: only the members the game calls.
// Analytics is an outside service; here nothing is sent and nothing shows.

public static class TalkingDataGA
{
    public static void OnAppExit() { }
}

public class TDGAAccount { }

public class TDGAItem { }

public class TDGAVirtualCurrency { }

public static class TDGAMission
{
    public static void OnBegin(string missionId) { }
}

// Named by ScriptBridge only.
public enum AccountType { }
