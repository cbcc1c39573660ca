/*
 * Pairs a user id string with a role data string, both starting empty.
 */
namespace Game.Data
{
    public class UserRoleData
    {
        public string UserId = string.Empty;
        public string RoleData = string.Empty;
    }
}
