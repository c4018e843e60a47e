using System;
using System.IO;
using System.Web;

namespace FT
{
    public static class LogWriter
    {
        private static readonly object oLogLock = new object();

        /// <summary>
        /// Appends a dated line to the site's log, App_Data/NetNetSL.log
        /// </summary>
        /// <param name="sPageName">The page that writes</param>
        /// <param name="sMethodName">The method that writes</param>
        /// <param name="sMessage">The text of the line</param>
        /// <param name="sCategory">The kind of line, such as Error</param>
        public static void WriteLog(string sPageName, string sMethodName, string sMessage, string sCategory)
        {
            string sLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + sCategory + "\t" + sPageName + "\t" + sMethodName + "\t" + sMessage + Environment.NewLine;
            lock (oLogLock)
            {
                File.AppendAllText(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "NetNetSL.log"), sLine);
            }
        }
    }
}
