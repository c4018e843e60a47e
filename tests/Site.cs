using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace NetNetSL.Tests
{
    /// <summary>
    /// A browser session on the running site (bash host/site start): cookies kept, redirects not followed
    /// </summary>
    public class Site
    {
        public const string Login = "UserID=USR1&GroupId=G01&UserCode=DLR1&GroupCode=GRP1&OCToken=TKN1&Product=NN&ManagerId=M1";

        public static readonly string Root = FindRoot(AppContext.BaseDirectory);

        private readonly HttpClient oClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

        /// <summary>
        /// Requests NetNetSLAllied.aspx with the query string
        /// </summary>
        /// <returns>Returns the status and the Location header, null when there is none</returns>
        public (HttpStatusCode, string) Get(string sQuery)
        {
            HttpResponseMessage oResponse = oClient.GetAsync("http://127.0.0.1:8080/NetNetSLAllied.aspx?" + sQuery).Result;
            return (oResponse.StatusCode, oResponse.Headers.Location?.OriginalString);
        }

        /// <summary>
        /// Requests the page and gives one parameter of the redirect's query string
        /// </summary>
        public string Redirected(string sQuery, string sName)
        {
            return HttpUtility.ParseQueryString(new Uri(new Uri("http://127.0.0.1/"), Get(sQuery).Item2).Query)[sName];
        }

        /// <summary>
        /// Gives a setting of the site's Web.config
        /// </summary>
        public static string Setting(string sName)
        {
            return XDocument.Load(Path.Combine(Root, "src", "Web.config")).Root.Element("appSettings").Elements("add").First(oAdd => (string)oAdd.Attribute("key") == sName).Attribute("value").Value;
        }

        /// <summary>
        /// Decrypts the request= parameter of a payment gateway link with the site's key from Web.config
        /// </summary>
        public static string Decrypt(string sRequest)
        {
            string sKey = Setting("QUERYSTRING_ENCRYPTION_KEY");
            byte[] arrRequest = Convert.FromBase64String(sRequest);
            using (Aes oAes = Aes.Create())
            {
                oAes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(sKey));
                return Encoding.UTF8.GetString(oAes.DecryptCbc(arrRequest.AsSpan(16), arrRequest.AsSpan(0, 16)));
            }
        }

        private static string FindRoot(string sFolder)
        {
            return File.Exists(Path.Combine(sFolder, "src", "Web.config")) ? sFolder : FindRoot(Path.GetDirectoryName(sFolder.TrimEnd('/')));
        }
    }
}
