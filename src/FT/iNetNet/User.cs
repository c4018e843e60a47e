/*
 * Holds a signed-on user's id, group id and name, set once in the constructor and read-only
 * afterwards.
 */
namespace FT.iNetNet
{
    /// <summary>
    /// A user signed on in the trading terminal
    /// </summary>
    public class User
    {
        public User(string sUserId, string sGroupId, string sUserCode, string sGroupCode, string sOCToken, string sProduct, bool bFlag)
        {
            UserId = sUserId;
            GroupId = sGroupId;
            // UserName is filled from the user code.
            UserName = sUserCode;
        }

        public string UserId { get; private set; }

        public string GroupId { get; private set; }

        public string UserName { get; private set; }
    }
}
