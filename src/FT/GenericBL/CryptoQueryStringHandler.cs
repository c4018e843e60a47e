using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace FT.GenericBL
{
    public static class CryptoQueryStringHandler
    {
        /// <summary>
        /// Encrypts name=value pairs, joined with &amp;, with AES keyed from a setting of the site
        /// </summary>
        /// <param name="oQueryStrings">The pairs</param>
        /// <param name="sKeyName">The appSettings name of the key</param>
        /// <returns>Returns request=, the url-encoded base64 of the IV and the cipher text</returns>
        public static string EncryptQueryStrings(NameValueCollection oQueryStrings, string sKeyName)
        {
            StringBuilder sbPlain = new StringBuilder();
            foreach (string sName in oQueryStrings.AllKeys)
            {
                if (sbPlain.Length > 0)
                {
                    sbPlain.Append('&');
                }
                sbPlain.Append(sName).Append('=').Append(oQueryStrings[sName]);
            }

            using (Aes oAes = Aes.Create())
            using (SHA256 oSha = SHA256.Create())
            {
                oAes.Key = oSha.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings[sKeyName]));
                byte[] arrPlain = Encoding.UTF8.GetBytes(sbPlain.ToString());
                byte[] arrCipher = oAes.CreateEncryptor().TransformFinalBlock(arrPlain, 0, arrPlain.Length);
                byte[] arrRequest = new byte[oAes.IV.Length + arrCipher.Length];
                Buffer.BlockCopy(oAes.IV, 0, arrRequest, 0, oAes.IV.Length);
                Buffer.BlockCopy(arrCipher, 0, arrRequest, oAes.IV.Length, arrCipher.Length);
                return "request=" + HttpUtility.UrlEncode(Convert.ToBase64String(arrRequest));
            }
        }
    }
}
