// A stand-in for the live-support chat server at LIVEZILLA_SUPPORT_URL, which can't be had here.
// GET /docs/ChatStatus.php answers the operators' status, read on each request from ChatStatus.txt
// beside this program ("0" when an operator is online); GET /server.php answers 200.
// Run by host/site as: mono stubs/ChatServer.exe http://127.0.0.1:8081/
using System;
using System.IO;
using System.Net;
using System.Text;

namespace NetNetSL.Stubs
{
    public static class ChatServer
    {
        public static void Main(string[] args)
        {
            HttpListener oListener = new HttpListener();
            oListener.Prefixes.Add(args[0]);
            oListener.Start();
            while (true)
            {
                HttpListenerContext oContext = oListener.GetContext();
                string sAnswer = string.Empty;
                switch (oContext.Request.Url.AbsolutePath)
                {
                    case "/docs/ChatStatus.php":
                        sAnswer = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ChatStatus.txt")).Trim();
                        break;
                    case "/server.php":
                        break;
                    default:
                        oContext.Response.StatusCode = 404;
                        break;
                }
                byte[] arrAnswer = Encoding.UTF8.GetBytes(sAnswer);
                oContext.Response.ContentLength64 = arrAnswer.Length;
                oContext.Response.OutputStream.Write(arrAnswer, 0, arrAnswer.Length);
                oContext.Response.Close();
            }
        }
    }
}
