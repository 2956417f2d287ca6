/*
 * Helpers for Azure Blob storage requests: the account host name, the request date, the SharedKey
 * Authorization header, and turning an error response body into an exception.
 */
using System;

namespace lko230y
{
    internal sealed class JZB
    {
        public static string R(string b)
        {
            JJE builder = new JJE();
            builder.CM(b).CM(".").CM("blob.core.windows.net");
            string host = builder.ToString();
            return host;
        }

        /// <summary>
        /// Converts to UTC before formatting, because the "r" pattern labels the time GMT without
        /// converting it.
        /// </summary>
        public static string R()
        {
            DateTime now = DateTime.Now;
            now = now.ToUniversalTime();
            string date = now.ToString("r");
            return date;
        }

        /// <summary>
        /// HMAC-SHA256 of the UTF-8 string to sign under key d, encoded by aE.Bl, giving "SharedKey
        /// account:signature".
        /// </summary>
        public static string R(string b, byte[] d, string e)
        {
            byte[] hash = iG.B("HMACSHA256", d, aE.JF(e, "UTF-8"));
            string signature = aE.Bl(hash);
            string authorization = "SharedKey " + b + ":" + signature;
            return authorization;
        }

        /// <summary>
        /// Reads Error/Code and Error/Message, adds AuthenticationErrorDetail when present, and
        /// returns them as a YO wrapping d. Unlike the S3 version, no code is mapped to Om. An
        /// empty body, a missing code or a parse failure returns d.
        /// </summary>
        public static Exception R(string b, Exception d)
        {
            if (b.Length != 0)
            {
                try
                {
                    sVV parser = new sVV();
                    parser.R(true);
                    parser.Fx(b);

                    if (parser.FJ("/Error/Code"))
                    {
                        parser.FR("/Error/Code");
                        string code = parser.A();
                        parser.FR("/Error/Message");
                        string message = parser.A();

                        if (parser.FJ("/Error/AuthenticationErrorDetail"))
                        {
                            parser.FR("/Error/AuthenticationErrorDetail");
                            message = message + ";" + "AuthenticationErrorDetail: " + parser.A();
                        }

                        YO error = new YO(code, message, d);
                        return error;
                    }
                }
                catch (Exception)
                {
                }
            }

            return d;
        }
    }
}
