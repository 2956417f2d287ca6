/*
 * Configures the HTTP requests that the Dropbox operations send. BL adds impersonation,
 * content-type and path-root headers taken from the connection settings. Bs chooses between a
 * cursor-paged JSON response handler and a plain SVe handler. Fs turns known Dropbox error texts
 * into specific exceptions and passes anything else to the base handling. The upload, download,
 * share and space-usage code each build an ShI, so the header and error rules set here apply to
 * all of those calls.
 */
using System.IO;
using evdefen.core;


using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace rxo220u
{
    class ShI : SVW
    {
        #region Constructors

        public ShI()
        {
        }

        public ShI(cef connectionContext)
            : base(connectionContext)
        {
        }

        #endregion Constructors

        #region SVW Overrides

        public override void BL()
        {
            // Impersonation depends on canImpersonate, with true as the fallback passed.
            // ImpersonateUserMode then picks one of the two select headers, using
            // ImpersonateUserId as the value. A mode other than admin or user adds neither header.
            if (pO.QH(dfj.kc("canImpersonate"), true))
            {
                if (pO.QN(dfj.JQ().MH("ImpersonateUserMode"), "admin"))
                {
                    X.q("Dropbox-API-Select-Admin", dfj.JQ().MH("ImpersonateUserId"));
                }
                else if (pO.QN(dfj.JQ().MH("ImpersonateUserMode"), "user"))
                {
                    X.q("Dropbox-API-Select-User", dfj.JQ().MH("ImpersonateUserId"));
                }
            }

            //Spec
            //Content-Type: depends on what you are requesting
            //-API v2
            //application/json for all requests except for file uploads and downloads
            if (pO.QH(dfj.kc("isTeamNamespaceCall"), false))
            {
                // Team namespace calls send an empty content type instead of application/json.
                X.dW("");
            }
            else
            {
                X.dW("application/json");
            }

            //If you need to make API calls that act on the membership's team access privileges, append a path root object with the appropriate root namespace. Namespaces can be found in the User or Team object.
            if(pO.QH(dfj.kc("supportsTeams"), false)  &&  pO.QH(dfj.kc("IncludeTeamResources"), false) && pO.YF(dfj.kc("TeamNamespaceID")) == false)
            {
                // With TeamNamespaceID 123, the header value is {".tag": "namespace_id",
                // "namespace_id": "123"}. All three settings in the condition must pass before the
                // header is added.
                X.q("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + dfj.kc("TeamNamespaceID") + "\"}");
            }

        }

        public override SVJ Bs()
        {
            string operationName = dfj.kc("operationname");

            // A delete-links call of the dropboxadoDelete operation always gets the plain handler,
            // whatever the other settings say.
            bool isDeleteLinks = pO.QH(dfj.kc("isDeleteLinks"), false) && pO.QN(dfj.kc("_op"), "dropboxadoDelete");

            // Paged handling is the default. Besides delete-links, only downloadfile and
            // deletepermanently get the plain SVe, and even these two stay paged when
            // isTeamNamespaceCall is set or operationname is blank.
            if (!isDeleteLinks && (pO.YF(operationName)
                || pO.QH(dfj.kc("isTeamNamespaceCall"), false)
                || (!pO.QN(operationName, "downloadfile") && !pO.QN(operationName, "deletepermanently"))))
            {
                SVV pagedResponse = new SVV(dfj, false);
                // Maps the cursor in the reply to rows@next and has_more to hasMore.
                pagedResponse.R.E("/json/cursor", "rows@next");
                pagedResponse.R.E("/json/has_more", "hasMore");

                pagedResponse.D.sy("application/json");

                pagedResponse.cQ();

                return pagedResponse;
            }
            else
            {
                return new SVe(dfj);
            }
        }

        public override void Fs(System.Exception ex)
        {
            if (ex != null)
            {
                // The first matching text wins, so a message that contains both not_found and
                // Dropbox Business gives the not-found exception. Messages that match none of the
                // texts, and a null exception, reach base.Fs.
                string exMsg = this.q();
                if(exMsg.Contains("not_found") || exMsg.Contains("invalid_file"))
                {
                    // callingoperation fills in the verb. For example, download gives "The
                    // resource you tried to download was not found".
                    throw new JcB("The resource you tried to " + dfj.kc("callingoperation") + " was not found");
                }

                if (exMsg.Contains("did not match pattern"))
                {
                    throw new JcB(exMsg);
                }

                if (exMsg.Contains("Dropbox Business"))
                {
                    throw ShM.G("" + dfl.C(), exMsg);
                }
            }

            base.Fs(ex);
        }

        #endregion SVW Overrides
    }
}
