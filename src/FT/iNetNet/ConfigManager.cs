/*
 * Reads two site settings by name from Web.config's appSettings on each access, giving null when a
 * key is absent.
 */
using System.Configuration;

namespace FT.iNetNet
{
    /// <summary>
    /// The site's settings, from Web.config's appSettings
    /// </summary>
    public static class ConfigManager
    {
        public static string CONST_SECONDLEVEL_AUTH_STATUS
        {
            get { return ConfigurationManager.AppSettings["CONST_SECONDLEVEL_AUTH_STATUS"]; }
        }

        /// <summary>
        /// Callers append /chat.php to this value to reach the chat page.
        /// </summary>
        public static string LIVEZILLA_SUPPORT_URL
        {
            get { return ConfigurationManager.AppSettings["LIVEZILLA_SUPPORT_URL"]; }
        }
    }
}
