using System;
using System.Text;
using System.Web;

namespace App.Records
{
    internal static class FileOpsHelper
    {
        /// <summary>
        /// Decodes %XX escapes in a path given as input, reading the bytes in the given encoding.
        /// </summary>
        public static string n(string path, string encoding)
        {
            // A '+' stays a '+' in a path.
            return HttpUtility.UrlDecode(path.Replace("+", "%2B"), Encoding.GetEncoding(encoding));
        }

        /// <summary>
        /// The time now, as the operations report it.
        /// </summary>
        public static string n()
        {
            return DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
        }

        public static string q(Exception e)
        {
            return e.Message;
        }

        /// <summary>
        /// Fails the running file operation with the message.
        /// </summary>
        public static void C(string message)
        {
            throw new OperationException("file", message);
        }

        /// <summary>
        /// Fails the running file operation with the message, keeping the cause.
        /// </summary>
        public static void A(Exception cause, string message)
        {
            throw new OperationException("file", message, cause);
        }

        public static string X(byte[] data, string encoding)
        {
            return Encoding.GetEncoding(encoding).GetString(data);
        }
    }
}
