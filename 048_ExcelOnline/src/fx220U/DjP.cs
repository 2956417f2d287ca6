/*
 * Sends a named operation to its handler: after w(context), "constraintType" and the operation
 * name go to fvw.T, and fvs is handed to the matching handler through context.Fa. An operation
 * name not listed gets no handler.
 */
namespace fx220U
{
    internal class DjP : Djy, aii
    {
        public void Hu(Cwv context)
        {
            this.w(context);
            string operationName = context.Gt("operationName");
            fvw.T(context.Gt("constraintType"), operationName);
            // This combined test comes first, so a GetOAuthAccessToken call that also meets the
            // "AzureMSI" condition reaches DGB instead of DTy.
            bool notMatched = !aEk.Wx(operationName, "GetOAuthAccessToken") || !aEk.Wx(fvs.Gb(""), "AzureMSI");

            if (!notMatched) {
                context.Fa((aii)new DGB(), fvs);
            } else {
                notMatched = !aEk.Wx(operationName, "GetOAuthAccessToken");

                if (!notMatched) {
                    context.Fa((aii)new DTy(), fvs);
                } else {
                    notMatched = !aEk.Wx(operationName, "GetOAuthAuthorizationURL");

                    if (!notMatched) {
                        context.Fa((aii)new DTr(), fvs);
                    } else {
                        notMatched = !aEk.Wx(operationName, "RefreshOAuthAccessToken");

                        if (!notMatched) {
                            context.Fa((aii)new DTj(), fvs);
                        } else {
                            notMatched = !aEk.Wx(operationName, "GetAdminOAuthAuthorizationUrl");

                            if (!notMatched) {
                                context.Fa((aii)new DTE(), fvs);
                            } else {
                                notMatched = !aEk.Wx(operationName, "AddWorksheet");

                                if (!notMatched) {
                                    context.Fa((aii)new DTo(), fvs);
                                }
                            }
                        }
                    }
                }
            }
        }

        public string HZ()
        {
            string result = "";
            return result;
        }
    }
}
