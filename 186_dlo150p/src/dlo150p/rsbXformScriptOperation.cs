using System;

namespace dlo150p 
{
    /// <summary> Runs an operation implemented as a script file or resource.</summary>
    internal class rsbXformScriptOperation : rsbXformRunnable, rsbXformOutput 
    {
        protected internal rsbXformScriptFile script;
        private string[] urlParts = new string[2];
        private rsbXformOutput output = null;
        private rsbXform parent = null;
        private rsbXformItem inputItem = null;
        private rsbXformItem metaItem = null;
        private rsbXformItem outputItem = null;
        private bool metaSet = false;
        private string url = "";
        protected internal rsbXformList cachedItems = new rsbXformList();
        protected internal rsbXformItem parameters = new rsbXformItem();

        /// <summary>Creates the operation from the url of its script</summary>
        /// <param name="url">the url of the script, a file or a resource:// or jar:// url</param>
        public rsbXformScriptOperation(string url) 
        {
            bool isResource = false;
            if (url.StartsWith("resource://"))
            {
                this.url = rsbXformUtils.substring(url, "resource://".Length);
                isResource = true;
            }
            else if (url.StartsWith("jar://"))
            {
                this.url = rsbXformUtils.substring(url, "jar://".Length);
                isResource = true;
            }
            else
            {
                this.url = url;
            }

            // urlParts[0] receives the script location and urlParts[1] the optional operation
            // name.
            rsbXformScriptUtil.parseUrl(this.url, parameters, urlParts);

            if (!isResource)
            {
                script = new rsbXformScriptFile(urlParts[0]);
                script.load();
            }
            else
            {
                script = new rsbXformScriptFile((string)null);
                script.loadResource(null, urlParts[0], rsbXformScriptUtil.openResource(urlParts[0]), null, null);
            }
        }

        /// <summary>Sets the query string appended to the url</summary>
        /// <param name="query">the query string</param>
        public void setQuery(string query) 
        {
            parameters = new rsbXformItem();
            rsbXformScriptUtil.parseUrl(this.url + query, parameters, null);
        }

        /// <summary>Runs the script in a child context</summary>
        /// <param name="sx">service context in which we run</param>
        /// <param name="shareConnection">whether the connection of the caller is shared</param>
        public virtual void run(rsbXform sx, bool shareConnection) 
        {
            rsbXformConnection connection = null;
            rsbXformConnection transaction = null;

            outputItem = sx.sxOutputItem();
            inputItem = sx.sxInputItem();
            output = sx.sxOutput();
            metaItem = sx.sxMetaItem();
            parent = sx;
            // Each push of this script must be matched by the pop in finally, otherwise the script
            // stack gets out of step.
            parent.state.scripts.push(script.root);

            if (shareConnection)
            {
                connection = sx.connection;
                transaction = sx.sxTransaction();
            }

            rsbXform child = parent.sxCreateChild(this, connection, transaction);
            // The child shares the parent's state object, so changes to state made in the child
            // are visible to the parent.
            child.state = parent.state;
            child.vars.put("_meta", metaItem);
            // Shared variables are copied only when the parent has a non-null value for them.
            for (int i = 0; i < child.state.sharedVars.count(); i++)
            {
                string name = (string)parent.state.sharedVars.elementAt(i);
                if (parent.vars.get(name) != null)
                {
                    child.vars.put(name, parent.vars.get(name));
                }
            }
            child.sxResetMeta();
            child.sxSetMeta(metaItem);
            if (urlParts[1] != null)
            {
                child.state.operationName = urlParts[1];
            }

            rsbXformItem input = child.sxItem("_input");
            // Url parameters are merged before the caller's input items.
            input.merge(parameters);
            input.merge(inputItem);
            child.sxInit();
            child.session = sx.session;
            // Items are collected again on each run and are stored in the cache only after the
            // script completes without an exception.
            cachedItems = new rsbXformList();

            try
            {
                script.execute(child);
                if (cachedItems != null && cachedItems.count() > 0)
                {
                    script.root.cache().store(sx, cachedItems);
                }
            }
            finally
            {
                if (metaSet)
                {
                    parent.sxResetMeta();
                }
                parent.state.scripts.pop();
                // When the connection is shared, any connection or transaction the child opened or
                // changed is handed back to the caller.
                if (shareConnection)
                {
                    sx.connection = child.connection;
                    sx.sxSetTransaction(child.sxTransaction());
                }
            }
        }

        /// <summary>Passes an item of the script on to the caller's output and keeps it for the cache</summary>
        /// <param name="sx">the context of the script</param>
        /// <param name="item">the item emitted</param>
        public virtual void emit_item(rsbXform sx, rsbXformItem item) 
        {
            outputItem.reset(null);
            outputItem.load(item, false);

            rsbXformItem current = sx.sxCurrentItem();
            rsbXformItem meta = sx.sxMetaItem();
            // Meta values are merged into the current item unless both are the same object, so
            // that no item is merged into itself.
            if (!ReferenceEquals(current, meta))
            {
                current.merge(meta);
            }
            parent.sxSetMeta(current);
            metaSet = true;
            output.emit_item(parent, outputItem);
            outputItem.reset(null);

            if (script.root != null && script.root.cache() != null)
            {
                rsbXformCache cache = script.root.cache();
                if (!cache.isHit() && cache.enabled)
                {
                    // The first cached entry is the meta item, followed by the emitted items in
                    // order; this holds only while the cache is enabled and was not hit.
                    if (cachedItems.count() == 0)
                    {
                        cachedItems.Add(rsbXformItem.copy(metaItem, false));
                    }
                    cachedItems.Add(rsbXformItem.copy(item, false));
                }
            }
        }

        /// <summary>Gets the description of the script operation</summary>
        /// <param name="sx">service context in which we run</param>
        /// <returns>the operation info</returns>
        public rsbXformOperationInfo getInfo(rsbXform sx) 
        {
            rsbXformOperationInfo info = script.root.info();
            return info;
        }
    }

    /// <summary> Runs a script operation within the caller's context.</summary>
    internal sealed class rsbXformInlineScriptOperation : rsbXformScriptOperation 
    {
        private int itemCount = 0;
        private rsbXformOutput outerOutput = null;

        /// <summary>Creates the operation from the url of its script</summary>
        /// <param name="url">the url of the script</param>
        public rsbXformInlineScriptOperation(string url) : base(url) 
        {
        }

        /// <summary>Runs the script in the caller's context</summary>
        /// <param name="sx">service context in which we run</param>
        /// <param name="shareConnection">whether the connection of the caller is shared</param>
        public override void run(rsbXform sx, bool shareConnection) 
        {
            // Unlike the base class, this runs in the caller's own context with no child, so
            // scripts and variables share the caller's state.
            sx.state.scripts.push(script.root);
            rsbXformItem input = sx.sxItem("_input");
            input.merge(parameters);
            cachedItems = new rsbXformList();

            try
            {
                this.outerOutput = sx.sxOutput();
                // This object is pushed as the output so that it sees every item, forwards it to
                // the outer output, and records it for the cache.
                sx.sxPushOutput(this);
                script.execute(sx);
                if (cachedItems != null && cachedItems.count() > 0)
                {
                    script.root.cache().store(sx, cachedItems);
                }
            }
            finally
            {
                sx.sxPopOutput();
                sx.state.scripts.pop();
            }
        }

        /// <summary>Passes an item of the script on to the caller's output and keeps it for the cache</summary>
        /// <param name="sx">service context in which we run</param>
        /// <param name="item">the item emitted</param>
        public override void emit_item(rsbXform sx, rsbXformItem item) 
        {
            itemCount++;
            if (this.outerOutput != null)
            {
                this.outerOutput.emit_item(sx, item);
            }

            if (script.root != null && script.root.cache() != null)
            {
                rsbXformCache cache = script.root.cache();
                if (!cache.isHit() && cache.enabled)
                {
                    if (cachedItems.count() == 0)
                    {
                        cachedItems.Add(rsbXformItem.copy(sx.sxMetaItem(), false));
                    }
                    cachedItems.Add(rsbXformItem.copy(item, false));
                }
            }
        }
    }
}
