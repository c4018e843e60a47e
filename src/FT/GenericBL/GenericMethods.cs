using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FT.GenericBL
{
    public static class GenericMethods
    {
        /// <summary>
        /// Decodes a user id sent with EncryptLogic=5: each character becomes the next one
        /// </summary>
        /// <param name="sEncoded">The encoded user id</param>
        /// <returns>Returns the user id</returns>
        public static string DecodeToNextChar(string sEncoded)
        {
            StringBuilder sbDecoded = new StringBuilder(sEncoded.Length);
            foreach (char cEncoded in sEncoded)
            {
                sbDecoded.Append((char)(cEncoded + 1));
            }
            return sbDecoded.ToString();
        }

        /// <summary>
        /// Gives back a text kept compressed: base64 of the gzip of its UTF-8 bytes
        /// </summary>
        /// <param name="sCompressed">The compressed text</param>
        /// <returns>Returns the plain text</returns>
        public static string UnCompress(string sCompressed)
        {
            using (GZipStream oZipStream = new GZipStream(new MemoryStream(Convert.FromBase64String(sCompressed)), CompressionMode.Decompress))
            using (StreamReader oReader = new StreamReader(oZipStream, Encoding.UTF8))
            {
                return oReader.ReadToEnd();
            }
        }
    }
}
