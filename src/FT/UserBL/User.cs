using System.IO;
using System.Web;

namespace FT.UserBL
{
    /// <summary>
    /// A user's details, from the site's App_Data/Users.csv
    /// </summary>
    public class User
    {
        public User(string sUserId, string sGroupId)
        {
            foreach (string sLine in File.ReadAllLines(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "Users.csv")))
            {
                string[] arrFields = sLine.Split(',');
                if (arrFields[0] == sUserId && arrFields[1] == sGroupId)
                {
                    EMailId = arrFields[2];
                }
            }
        }

        /// <summary>
        /// The e-mail, compressed as base64 of its gzip
        /// </summary>
        public string EMailId { get; private set; }
    }
}
