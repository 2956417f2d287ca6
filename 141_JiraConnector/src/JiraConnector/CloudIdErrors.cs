/*
 * Localization resource for Cloud Id lookup errors, plus a factory that passes the shared
 * Instance, code, message and arguments to LocaleSetup.o. Localize swaps in the mapped text only
 * for the locale equal to LocaleSetup.D, and only when the map lookup passes the Kp check.
 * Otherwise it returns the message unchanged.
 */
using System;

namespace JiraConnector
{
    internal class CloudIdErrors : ResourceKey
    {
        /// <summary>
        /// Shared instance that CreateCloudIdError passes as the resource for every error it
        /// builds.
        /// </summary>
        public static CloudIdErrors Instance = new CloudIdErrors();
        private RouteMap<string, string> translations = null;
        protected internal CloudIdErrors()
        {
            this.translations = new RouteMap<string, string>();
            this.translations.R("Could not find the Cloud Id for the {0} Atlassian site.", "");
        }
        public static BatchException CreateCloudIdError(string code, string message, params object[] args)
        {
            BatchException result = LocaleSetup.o(CloudIdErrors.Instance, code, message, args);
            return result;
        }

        public string Localize(string locale, string message)
        {
            string text = message;
            bool flag = locale.Equals(LocaleSetup.D);
            if (flag)
            {
                string text2 = this.translations.R(message);
                flag = !ConnectionStringParser.Kp(text2);
                if (flag)
                {
                    text = text2;
                }
            }
            return text;
        }
    }
}
