/*
 * Creates or updates a saved search through an HTTP request and returns one row with Success and
 * Message. fK picks the procedure schema and the URL from the action input. It then posts each
 * input column that the schema does not mark with other:ignore, using its internal column name
 * when one is set. For UPDATE it first requests the existing entry; Cm captures the edit link from
 * it, and the form is posted to that link. Failures come from two sources: the Yl handler built on
 * JSON message paths, and Yi, which stores the failure it receives.
 */
using System;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJZ : evdefen.odbc.core.oS, wJo, Eh
    {
        private cG error;
        private static readonly string IgnoreKey = "other:ignore";
        private string editLink;

        public void fK(RoP context)
        {
            nv connection = (nv)context.ng("connection");
            wSl input = context.KY();
            string action = input.la("action");
            bool isCreate = DK.cx(action, "CREATE");
            bool isUpdate = DK.cx(action, "UPDATE");
            hKa schema;
            if (isCreate)
            {
                schema = XS.y(context, "CreateSavedSearch");
            }
            else if (isUpdate)
            {
                schema = XS.y(context, "UpdateSavedSearch");
            }
            else
            {
                // Any action other than CREATE or UPDATE throws before any request is built.
                throw new evdefen.odbc.core.cG("SavedSearch", "Invalid action.");
            }

            string[] columns = input.KS();
            string baseUrl = connection.hY("url");
            // One trailing slash is trimmed because every path appended below starts with /.
            baseUrl = baseUrl.EndsWith("/") ? baseUrl.Substring(0, baseUrl.Length - 1) : baseUrl;
            string url;
            if (isCreate)
            {
                string userContext = input.la("usercontext");
                // With no user context the services path is used; otherwise the value is placed in
                // a servicesNS path.
                if (DK.cr(userContext))
                {
                    url = baseUrl + "/services/saved/searches?output_mode=json";
                }
                else
                {
                    url = baseUrl + "/servicesNS/" + userContext + "/search/saved/searches?output_mode=json";
                }
            }
            else
            {
                string name = input.la("name");
                url = baseUrl + "/services/saved/searches/" + name + "?output_mode=json";
            }

            wo http = XS.Eb(connection);
            http.wc(url);
            http.EI("application/x-www-form-urlencoded");
            RKZ<string, string[]> errorPaths = new RKZ<string, string[]>();
            errorPaths.fn("errorcodepath", new string[] { "/json/messages/type" });
            errorPaths.fn("errormessagepath", new string[] { "/json/messages/", "/json/messages/text" });
            Yl errorHandler = new Yl(errorPaths);
            Em parser = new Em(context);
            wni request = new wni(http, parser);
            request.y(this);
            parser.H(this);
            parser.L(errorHandler);
            parser.Cp(new hmY<string>());
            if (isUpdate)
            {
                // The first request is rooted at /json/entry/links so that Cm can read the edit
                // link. An error from that lookup stops the update before anything is posted. A
                // fresh wni is then built against the new URL.
                parser.Q("/json/entry/links");
                request.w();
                parser.z();
                if (errorHandler.w() != null)
                {
                    throw errorHandler.w();
                }

                // editLink is appended straight after baseUrl, which has no trailing slash, so it
                // must begin with / to form a valid path.
                url = baseUrl + editLink + "?output_mode=json";
                http.wc(url);
                request = new wni(http, parser);
            }

            foreach (string column in columns)
            {
                // A column whose schema lookup or read throws is skipped, and the other columns
                // are still sent.
                try
                {
                    RSX columnInfo = schema.o(column);
                    bool ignore = DK.cp(columnInfo.te(IgnoreKey), false);
                    if (!ignore)
                    {
                        string internalName = columnInfo.te("internalcolumnname");
                        // The internal column name is used when DK.cr is false for it; otherwise
                        // the input column name is sent as it is.
                        string fieldName = DK.cr(internalName) ? column : internalName;
                        string value = input.la(column);
                        request.x().I(fieldName, value);
                    }
                }
                catch (System.Exception)
                {
                }
            }

            request.o();
            string message = null;
            // A handler error whose x() is WARN becomes the returned message; any other handler
            // error is thrown. A failure stored by Yi is thrown only when the handler has no
            // error.
            if (errorHandler.w() != null)
            {
                cG responseError = errorHandler.w();
                if (DK.cx(responseError.x(), "WARN"))
                {
                    message = responseError.y();
                }
                else
                {
                    throw responseError;
                }
            }
            else if (error != null)
            {
                throw error;
            }

            // Success is always written as true here, since every failure path above throws first.
            context.Kf().lf("*");
            wwc resultColumns = new wwc();
            resultColumns.T("success", 0);
            resultColumns.T("message", 1);
            context.Kf().lD(resultColumns);
            context.Kf().DD("Success", "true");
            context.Kf().DD("Message", message);
            context.KD();
        }

        /// <summary>
        /// Only while DK.cr holds for editLink is it set, so the first edit value read is kept and
        /// later rows don't overwrite it.
        /// </summary>
        public void Cm(RoP context)
        {
            if (DK.cr(editLink))
            {
                editLink = context.Kf().la("edit");
            }
        }

        /// <summary>
        /// Keeps the most recent failure received; fK throws it after the post only if the error
        /// handler reported nothing.
        /// </summary>
        public void Yi(int status, byte[] body, cG failure)
        {
            error = failure;
        }

        public void mB(string value)
        {
        }

        public string iU()
        {
            return null;
        }
    }
}
