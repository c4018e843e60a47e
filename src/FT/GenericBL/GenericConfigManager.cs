using System.Configuration;

namespace FT.GenericBL
{
    /// <summary>
    /// The generic settings, from Web.config's appSettings
    /// </summary>
    public static class GenericConfigManager
    {
        public static string EXCEPTION_STACKTRACE_STATUS
        {
            get { return ConfigurationManager.AppSettings["EXCEPTION_STACKTRACE_STATUS"]; }
        }
    }
}
