using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace FT.TradingBL
{
    public static class CommonMethods
    {
        /// <summary>
        /// Gives the Key handed to the linked pages: a hash of the user, the index and the ASP.NET session's ID
        /// </summary>
        /// <param name="sUserId">The user id</param>
        /// <param name="sGroupId">The user's group id</param>
        /// <param name="nIndex">The index of the key</param>
        /// <returns>Returns the key as hex</returns>
        public static string GetSessionId(string sUserId, string sGroupId, int nIndex)
        {
            string sSource = sUserId + "|" + sGroupId + "|" + nIndex + "|" + HttpContext.Current.Session.SessionID;
            using (SHA256 oSha = SHA256.Create())
            {
                return BitConverter.ToString(oSha.ComputeHash(Encoding.UTF8.GetBytes(sSource))).Replace("-", string.Empty);
            }
        }
    }
}
