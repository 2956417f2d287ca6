/*
 * Runs one of four write operations chosen by operationName: send an event, or create, update or
 * delete an index. An unrecognised name does nothing. Each operation starts from L copied into
 * ddj, appends its endpoint path, and writes url, requesttype and, for posts, postdata into ddi
 * before sending. Create and update build the body with CollectInputs and register output-column
 * XPaths with MapOutputColumns. HandleError turns a failure from create, update or delete into a
 * row with Success false, ErrorCode and ErrorMessage, but rethrows on status 401 or 500.
 */
using System;
using System.Collections.Generic;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJa : wKa, evdefen.odbc.core.oS
    {
        /// <summary>
        /// These output names are filled directly by this class as result fields, so
        /// MapOutputColumns gives them no XPath.
        /// </summary>
        private static string[] ReservedColumns = new string[] { "Success", "ErrorCode", "ErrorMessage" };

        public void fK(RoP context)
        {
            this.Kl(context);
            string operation = ((wKX)this).y.nn("operationName");
            // ddj is reset from L on every call because each operation appends its own path to it.
            ddj = L;
            if (DK.cx(operation, "CreateHTTPEventProcedure"))
            {
                SendEvent();
            }
            else if (DK.cx(operation, "CreateIndex"))
            {
                CreateIndex();
            }
            else if (DK.cx(operation, "UpdateIndex"))
            {
                UpdateIndex();
            }
            else if (DK.cx(operation, "DeleteIndex"))
            {
                DeleteIndex();
            }
        }

        private void SendEvent()
        {
            string contentType = ddi.la("ContentType");
            // The content type must match json or rawtext through DK.cx, or a 403 error is thrown.
            if (!(DK.cx(contentType, "json") || DK.cx(contentType, "rawtext")))
            {
                throw wBR.w("403", "The allowed value for Content Type are JSON or RAWTEXT.");
            }

            // Raw text goes to the raw collector endpoint with the ChannelGUID appended; the other
            // accepted type goes to the event endpoint.
            if (DK.cx(contentType, "RAWTEXT"))
            {
                ddj = ddj + "services/collector/raw?channel=" + ddi.la("ChannelGUID");
            }
            else
            {
                ddj += "services/collector/event";
            }

            ddi.DD("url", ddj);
            ddi.DD("requesttype", "post");
            ddi.DD("postdata", ddi.la("EventContent"));
            ddn = new wnD();
            // The first returned row's text is reported as Success; this path does not go through
            // HandleError, so a failure propagates.
            wSl[] rows = P(ddn, ddi, base.A);
            ((wKX)this).y.WR("Success", rows[0].la("text"));
            ((wKX)this).y.KD();
        }

        /// <summary>
        /// Row handler for index create and update: it sets Success to true on each returned row
        /// and then calls context.KD().
        /// </summary>
        private sealed class SuccessHandler : hhE
        {
            private RoP context;

            public SuccessHandler(RoP runtime)
            {
                context = runtime;
            }

            public void il(wSl row)
            {
                row.DD("Success", "true");
                context.KD();
            }
        }

        private void CreateIndex()
        {
            ddj += "services/data/indexes";
            base.A.o((wBK)7);
            base.A.u(ddi.la("RepeatElementXPath"));
            ddi.DD("url", ddj);
            ddi.DD("requesttype", "post");
            ddi.DD("postdata", wKa.d(CollectInputs("CreateIndex")));
            this.MapOutputColumns("CreateIndex", ddi.la("XPath"), "s:key[@name={0}]");
            ddn = new wnD();
            this.ExecuteRequest();
        }

        private void UpdateIndex()
        {
            string name = ddi.la("Name");
            ddj = ddj + "services/data/indexes/" + name;
            base.A.o((wBK)7);
            base.A.u(ddi.la("RepeatElementXPath"));
            ddi.DD("url", ddj);
            ddi.DD("requesttype", "post");
            wwc inputs = CollectInputs("UpdateIndex");
            // The index name already travels in the URL path, so the name entry is dropped from
            // the body.
            inputs.Remove("name");
            ddi.DD("postdata", wKa.d(inputs));
            this.MapOutputColumns("UpdateIndex", ddi.la("XPath"), "s:key[@name={0}]");
            ddn = new wnD();
            this.ExecuteRequest();
        }

        private void DeleteIndex()
        {
            string name = ddi.la("Name");
            ddj = ddj + "services/data/indexes/" + name;
            base.A.o((wBK)7);
            base.A.u(ddi.la("RepeatElementXPath"));
            ddi.DD("url", ddj);
            ddi.DD("requesttype", "delete");
            ddn = new wnD();
            // No row handler is passed; on success a single row with Success true is written
            // directly.
            try
            {
                this.N(ddn, ddi, null, base.A);
                ((wKX)this).y.WR("Success", "true");
                ((wKX)this).y.KD();
            }
            catch (cG error)
            {
                this.HandleError(error);
            }
        }

        /// <summary>
        /// Only parameters whose L() is 1 are collected, keyed by other:internalname. A parameter
        /// whose input value satisfies DK.cr is left out of the body.
        /// </summary>
        private wwc CollectInputs(string procedure)
        {
            wwc inputs = new wwc();
            RSX[] parameters = XS.F(((wKX)this).y, procedure);
            foreach (RSX parameter in parameters)
            {
                if (parameter.L() == 1)
                {
                    string internalName = parameter.te("other:internalname");
                    string value = ddi.la(parameter.k());
                    if (!DK.cr(value))
                    {
                        inputs.T(internalName, value);
                    }
                }
            }

            wwc result = inputs;
            return result;
        }

        /// <summary>
        /// Only parameters whose L() is 6 and that are not reserved columns are handled. For each,
        /// keyFormat and other:relativeXPath go through DK.pr, and the result, appended to
        /// baseXPath, is registered for that column with wKX.s.
        /// </summary>
        private void MapOutputColumns(string procedure, string baseXPath, string keyFormat)
        {
            RSX[] parameters = XS.F(((wKX)this).y, procedure);
            foreach (RSX parameter in parameters)
            {
                if (parameter.L() == 6)
                {
                    string name = parameter.k();
                    bool isDataColumn = !DK.IA(ReservedColumns, name, true);
                    if (isDataColumn)
                    {
                        string relativeXPath = parameter.te("other:relativeXPath");
                        relativeXPath = DK.pr(keyFormat, relativeXPath);
                        string xpath = baseXPath + relativeXPath;
                        wKX.s(ddi, name, xpath);
                    }
                }
            }
        }

        private void ExecuteRequest()
        {
            try
            {
                this.N(ddn, ddi, new wJa.SuccessHandler(((wKX)this).y), base.A);
            }
            catch (cG error)
            {
                this.HandleError(error);
            }
        }

        /// <summary>
        /// The status is read through ddn.t.J(). A 401 or 500 is rethrown; any other status, such
        /// as 404, becomes a result row carrying that code and the error text.
        /// </summary>
        private void HandleError(cG error)
        {
            int status = ddn.t.J();
            string message = DK.wY(error);
            if (!(status == 401 || status == 500))
            {
                ((wKX)this).y.WR("Success", "false");
                ((wKX)this).y.WR("ErrorCode", "" + status);
                ((wKX)this).y.WR("ErrorMessage", message);
                ((wKX)this).y.KD();
            }
            else
            {
                throw error;
            }
        }

        public string iU()
        {
            string result = null;
            return result;
        }
    }
}
