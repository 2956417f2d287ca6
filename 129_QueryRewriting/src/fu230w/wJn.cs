/*
 * Sets up connection properties for basic, event-token or access-token authentication. Ya maps
 * auth_scheme to a mode in u: 2 for Basic, 4 otherwise. For HTTPEventCollectorToken it also copies
 * that token into accesstoken before the base setup runs. mz then flags which properties apply to
 * the chosen mode, and Dp normalises URL values.
 */
using System;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJn : wKn
    {
        private RoP runtime;

        public override void Ya(RoP context, Bi connection, wSl settings)
        {
            // Any other scheme, including an unset one, falls to mode 4 with a plain access token.
            if (DK.cx(connection.hY("auth_scheme"), "Basic"))
            {
                u = (wKn.bO)2;
            }
            else if (DK.cx(connection.hY("auth_scheme"), "HTTPEventCollectorToken"))
            {
                useEventToken = true;
                u = (wKn.bO)4;
                settings.DD("accesstoken", connection.hY("HTTPEventCollectorToken"));
            }
            else
            {
                u = (wKn.bO)4;
            }

            runtime = context;
            base.Ya(context, connection, settings);
        }

        public override void mz()
        {
            // The flag passed to r is true for user and password only in mode 2, for accesstoken
            // only in mode 4 without the event token, and for HTTPEventCollectorToken only with
            // it.
            r("user", u == (wKn.bO)2);
            r("password", u == (wKn.bO)2);
            this.E("url", true, true);
            r("accesstoken", u == (wKn.bO)4 && !useEventToken);
            this.J("RowScanDepth");
            this.J("TypeDetectionScheme");
            this.J("accesstoken");
            r("HTTPEventCollectorToken", useEventToken);
            N(W, false, null, false, "false");
            this.J(A);
            if (u == (wKn.bO)4 && !useEventToken)
            {
                // Mode 4 with a plain access token also records authscheme as accesstoken on b.
                b.DD("authscheme", "accesstoken");
            }
        }

        protected internal override string Dp(string value, bool isUrl)
        {
            if (isUrl)
            {
                if (!(value.StartsWith("http://") || value.StartsWith("https://")))
                {
                    value = "https://" + value;
                }

                if (!value.EndsWith("/"))
                {
                    value += "/";
                }

                return value;
            }
            else
            {
                return value;
            }
        }

        private bool useEventToken = false;
        public static string A = "UseJobs";
        public static string W = "IncludeInternalFields";
    }
}
