/*
 * Carries one account's login name, password, note and a fast-login flag that is stored as an int
 * and defaults to 0.
 */
namespace Game.Data
{
    public class LoginAccount
    {
        public string UserName;
        public string Password;
        public string UserNote = "";
        public int bFastLogin = 0;
    }
}
