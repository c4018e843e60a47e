using System.Web;

namespace FT
{
    public static class SessionManager
    {
        /// <summary>
        /// Keeps a value in the current ASP.NET session
        /// </summary>
        /// <param name="sKey">The name the value is kept under</param>
        /// <param name="oValue">The value</param>
        public static void AddSession(string sKey, object oValue)
        {
            HttpContext.Current.Session[sKey] = oValue;
        }
    }
}
