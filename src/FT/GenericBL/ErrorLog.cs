using System;

namespace FT.GenericBL
{
    public static class ErrorLog
    {
        /// <summary>
        /// Writes an exception to the site's log
        /// </summary>
        /// <param name="sPageName">The page where it was caught</param>
        /// <param name="sMethodName">The method where it was caught</param>
        /// <param name="sStackTraceStatus">ON to write the stack trace too</param>
        /// <param name="ex">The exception</param>
        public static void WriteLog(string sPageName, string sMethodName, string sStackTraceStatus, Exception ex)
        {
            string sMessage = sStackTraceStatus == "ON" ? ex.ToString() : ex.Message;
            FT.LogWriter.WriteLog(sPageName, sMethodName, sMessage, "Error");
        }
    }
}
