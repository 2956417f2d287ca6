using System;

namespace dlo150p 
{
    /// <summary> Runs an operation implemented in code, with cached results where available.</summary>
    internal sealed class rsbXformNativeOperation : rsbXformRunnable 
    {
        private string infoName;
        private string name;
        private rsbXformOperation operation;
        private string url = "";
        private string query = "";
        private rsbXformItem input = new rsbXformItem();
        private rsbXformOperationInfo info = null;

        /// <summary>Creates the operation from its url</summary>
        /// <param name="url">the url of the operation</param>
        public rsbXformNativeOperation(string url) 
        {
            this.url = url;
            // parseUrl fills input from the url's query, and parts[0] receives the operation name.
            string[] parts = new string[1];
            rsbXformScriptUtil.parseUrl(url, input, parts);
            name = parts[0];
            infoName = name;
        }

        /// <summary>Creates the operation from an operation object</summary>
        /// <param name="operation">the operation to run</param>
        public rsbXformNativeOperation(rsbXformOperation operation) 
        {
            this.operation = operation;
            name = rsbXformScriptUtil.operationName(operation);
            infoName = "RSBOperation";
        }

        /// <summary>Gets the description of the operation</summary>
        /// <param name="sx">service context in which we run</param>
        /// <returns>the operation info</returns>
        public rsbXformOperationInfo getInfo(rsbXform sx) 
        {
            if (operation == null)
            {
                operation = sx.sxFindOperation(name);
            }
            if (info == null)
            {
                info = new rsbXformOperationInfo(infoName);
                string description = operation.description();
                if (description != null)
                {
                    info.setDescription(description);
                }
            }
            return info;
        }

        /// <summary>Sets the query string appended to the url</summary>
        /// <param name="query">the query string</param>
        public void setQuery(string query) 
        {
            this.query = query;
        }

        /// <summary>Runs the operation</summary>
        /// <param name="sx">service context in which we run</param>
        /// <param name="shareConnection">whether the connection of the caller is shared</param>
        public void run(rsbXform sx, bool shareConnection) 
        {
            // The input is rebuilt on every run, so values from an earlier run do not leak into
            // this one.
            input = new rsbXformItem();
            if (operation == null)
            {
                operation = sx.sxFindOperation(name);
            }
            // The url's query is re-parsed on every run, so the rebuilt input keeps its values.
            if (url.Length > 0)
            {
                rsbXformScriptUtil.parseUrl(url + query, input, null);
            }
            execute(operation, sx);
        }

        /// <summary>Runs the operation, answering from the result cache when it holds the operation</summary>
        private void invoke(rsbXformOperation op, rsbXformCallContext context) 
        {
            int index = rsbXformResultCache.indexOf(op);
            // On a cache hit the rows are replayed from the cache and the operation is not
            // executed. The current input is stored with the cached entry first.
            if (index != -1)
            {
                rsbXformItemRow row = new rsbXformItemRow(((rsbXformItemRow)context.input()).item().select("*", true));
                rsbXformResultCache.store(row, index);
                rsbXformRow[] rows = rsbXformResultCache.rows(index);
                for (int j = 0; j < rows.Length; j++)
                {
                    rsbXformRow next = context.newRow();
                    next.CopyFrom(rows[j]);
                    context.commitRow();
                }
            }
            else
            {
                op.execute(context);
            }
        }

        /// <summary>Executes the operation in the given context</summary>
        /// <param name="op">the operation to execute</param>
        /// <param name="sx">service context in which we run</param>
        public void execute(rsbXformOperation op, rsbXform sx) 
        {
            if (info == null)
            {
                info = new rsbXformOperationInfo(infoName);
                string description = op.description();
                if (description != null)
                {
                    info.setDescription(description);
                }
            }

            // In info mode only the description is emitted, and the operation does not run.
            if (sx.state.mode != null && sx.state.mode.Equals("info"))
            {
                info.emitInfo(sx);
            }
            else
            {
                input.merge(sx.sxInputItem());
                rsbXformItem prepared = info.prepareInput(input, sx);
                // Unless the info replaces the input, the raw input values are merged back into
                // the prepared item.
                if (!info.replacesInput)
                {
                    prepared.merge(input);
                }

                rsbXformItemRow inputRow = new rsbXformItemRow(prepared);
                rsbXformItemRow outputRow = new rsbXformItemRow(sx.sxOutputItem());
                rsbXformItemRow metaRow = new rsbXformItemRow(sx.sxMetaItem());
                rsbXformItem meta = sx.sxMetaItem();
                string format = info.outputFormat();
                if (!rsbXformScriptUtil.isEmpty(format))
                {
                    outputRow.setFormat(format);
                }

                try
                {
                    try
                    {
                        // "_path" is set from the current path for the duration of the call and
                        // always cleared in the finally block.
                        meta.set("_path", (string)sx.pathStack.peek());
                        rsbXformCallContext context = new rsbXformCallContext(sx, inputRow, outputRow, metaRow, sx.sxOutput());
                        invoke(op, context);
                    }
                    catch (Exception ex)
                    {
                        // Script and interrupt exceptions pass through unchanged. Input exceptions
                        // without an id are given this operation's script id, and any other
                        // exception is wrapped as an input exception with that id.
                        if (ex is rsbXformException)
                        {
                            throw;
                        }
                        if (ex is rsbXformInterruptException)
                        {
                            throw;
                        }
                        if (ex is rsbXformDInputException)
                        {
                            rsbXformDInputException inputEx = (rsbXformDInputException)ex;
                            if (inputEx.mid() == null || inputEx.mid().Length == 0)
                            {
                                throw new rsbXformDInputException(rsbXformScriptUtil.scriptId(name), inputEx.msg(), inputEx.trc());
                            }
                            throw;
                        }
                        throw new rsbXformDInputException(rsbXformScriptUtil.scriptId(name), ex.Message, ex.StackTrace);
                    }
                }
                finally
                {
                    meta.set("_path", (rsbXformList)null);
                }
            }
        }
    }
}
