/*
 * Translates fixed English messages into Japanese and builds errors through the shared instance U.
 * ta swaps in the table's text only when the language equals XbZ.U and the message has an entry;
 * otherwise it returns the message unchanged.
 */
using System.Runtime.CompilerServices;
using rno150F;



namespace rno150J
{
    internal class XYD : DR
    {
        private XFF<string, string> translations = null;

        protected internal XYD()
        {
            translations = new XFF<string, string>();
            translations.c("The url must begin with http:// or https://", "URLは http:// または https:// から始まる必要があります。");
        }

        public string ta(string language, string message)
        {
            string result = message;
            if (language.Equals(XbZ.U))
            {
                string translated = translations.c(message);
                if (translated != null)
                {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Hands the shared instance U to XbZ.c along with the key, message and arguments.
        /// </summary>
        public static XeW E(string key, string message, params object[] args)
        {
            XeW error = XbZ.c(U, key, message, args);
            return error;
        }

        public static XYD U = new XYD();
    }
}
