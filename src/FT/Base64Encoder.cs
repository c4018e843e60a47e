using System;
using System.Text;

namespace FT
{
    public class Base64Encoder
    {
        /// <summary>
        /// Encodes a text as base64 of its UTF-8 bytes
        /// </summary>
        /// <param name="sText">The plain text</param>
        /// <returns>Returns the base64 text</returns>
        public string GetEncodedString(string sText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(sText));
        }
    }
}
