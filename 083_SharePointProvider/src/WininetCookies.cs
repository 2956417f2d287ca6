using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SharePointProvider
{
    internal static class WininetCookies
    {
        #region Wininet.dll

        /// <summary>
        /// Reads the cookies of a current URI.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetGetCookieEx(
            string url,
            string cookieName,
            StringBuilder cookieData,
            ref int dataSize,
            int dwFlags,
            IntPtr pReserved);

        /// <summary>
        /// Fetch the HTTP Cookies.
        /// </summary>
        /// <param name="url"> Extracts the cookies from the URI</param>
        /// <returns> The cookie data for the URI</returns>
        public static string GetCookies(string url)
        {
            // The first call tries this size; if it is too small the call fails and writes back
            // the size it needs.
            int datasize = 512; // nominal size for cookies
            StringBuilder cookieData = new StringBuilder(datasize);

            // Flag 8192 also returns cookies marked HttpOnly, which a plain cookie read leaves
            // out.
            if (!InternetGetCookieEx(url, null, cookieData, ref datasize, 
                8192 /*INTERNET_COOKIE_HTTPONLY*/, IntPtr.Zero))
            {
                // A negative size cannot be allocated, so there is nothing to retry with.
                if (datasize < 0)
                {
                    return null;
                }

                // Allocate the necessary buffer for the cookie 
                cookieData = new StringBuilder(datasize);
                // The retry passes the size from the first call; a second failure yields null,
                // never a partial string.
                if (!InternetGetCookieEx(url, null, cookieData, ref datasize, 
                    8192 /*INTERNET_COOKIE_HTTPONLY*/, IntPtr.Zero))
                {
                    return null;
                }
            }
            return cookieData.ToString();
        }

        #endregion Wininet.dll
    }
}
