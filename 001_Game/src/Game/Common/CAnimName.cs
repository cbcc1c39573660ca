/*
 * Holds animation names as public static strings that callers share instead of repeating literals.
 * Each value matches its field name except floatname, which holds "float" because float is a C#
 * keyword and can't be used as a plain field name.
 */
namespace Game.Common
{
    public class CAnimName
    {
        public static string idle = "idle";
        public static string run = "run";
        public static string idle_left = "idle_left";
        public static string idle_right = "idle_right";
        public static string idle_up = "idle_up";
        public static string idle_down = "idle_down";
        public static string floor = "floor";
        public static string fall = "fall";
        public static string fly = "fly";
        public static string floatname = "float";
        public static string down = "down";
        public static string up = "up";
        public static string hurt = "hurt";
        public static string defend = "defend";
        public static string attack1 = "attack1";
        public static string attack2 = "attack2";
        public static string attack3 = "attack3";
        public static string xpattack = "xpattack";
    }
}
