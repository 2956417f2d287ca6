/*
 * Maps a numeric coding method id to a display name and is used by CoderInfo.FromMethodId. The
 * lookup is a plain chain of equality tests, and any id not listed gets an empty string.
 */
namespace Compression {
    internal sealed class MethodNames:
		object
    {
        /// <summary>
        /// For example, 0x21 (33) gives "Lzma2", the same id CreateCoder maps to the LZMA2 coders,
        /// and 0x00 gives "Copy".
        /// </summary>
        public static string GetMethodName(long id)
        {
            string coderstring;

            if (0x03L == id)
            {
                coderstring = "Delta";
            }
            else if (0x030101L == id)
            {
                coderstring = "Lzma";
            }
            else if (0x03030103L == id)
            {
                coderstring = "BCJ";
            }
            else if (0x0303011BL == id)
            {
                coderstring = "BCJ2";
            }
            else if (0x03030205L == id)
            {
                coderstring = "PPC";
            }
            else if (0x03030301L == id)
            {
                coderstring = "Alpha";
            }
            else if (0x03030401L == id)
            {
                coderstring = "IA64";
            }
            else if (0x03030501L == id)
            {
                coderstring = "ARM";
            }
            else if (0x03030605L == id)
            {
                coderstring = "M68";
            }
            else if (0x03030701L == id)
            {
                coderstring = "ARMT";
            }
            else if (0x03030805L == id)
            {
                coderstring = "Sparc";
            }
            else if (0x030401L == id)
            {
                coderstring = "PPMD";
            }
            else if (0x037F01L == id)
            {
                coderstring = "Experimental";
            }
            else if (0x040202L == id)
            {
                coderstring = "BZip2";
            }
            else if (0x00L == id)
            {
                coderstring = "Copy";
            }
            else if (0x040108L == id)
            {
                coderstring = "Deflate";
            }
            else if (0x06F10701L == id)
            {
                coderstring = "AES256";
            }
            else if (0x21L == id)
            {
                coderstring = "Lzma2";
            } else {
                // An empty string is the only signal that an id is unknown.
                coderstring = "";
            }
            return coderstring;
        }
    }
}
