/*
 * Turns one call element into a configured keyword, runs the operation it names, and can also emit
 * itself as code in three writer forms. The constructor maps each attribute to an expression field
 * and checks the combinations that are allowed. At run time Dv hands off to oa, which works in
 * this order: Prepare (resets state, loads script s, pushes settings and items), the formatter
 * header, the body, the footer, last or else, storing the feed and replaying from the cache, and
 * finally undoing every push. Items produced by the operation come back through vi, which filters
 * them by page and then processes them or saves them to the feed. The fields that track what was
 * pushed let the cleanup in oa undo only what Prepare actually did.
 */
namespace fpp240k {
    using System;

    /// This keyword represents the `mirorel:call` keyword.
    internal sealed class CallKeyword : Ney, NNJ, LJH {
        /// Constructor.
        ///
        /// Interprets the given element as an MIROREL `[mirorel/api/arc]:call` element.
        ///
        /// **Parameters:**
        ///
        ///  - `element` – The `NHr` element to interpret as an `mirorel:call` element. This
        ///    value must not be `null`.
        public CallKeyword(NHr element) {
            // Prepare resets this flag at the start of every run; vi is the only place that sets
            // it to true.
            hasItems = false;
            node = element;
            // Every error message uses the value that Yh returns, and that value is this name,
            // taken from the registered Definition for the element.
            keywordName = Definition.X(element);
            sourceLine = node.g;
            // Prepare uses scriptDirectory to load the operation script, and ExecReturn uses
            // scriptFile to build its request.
            scriptDirectory = node.m.csn;
            scriptFile = node.m.csm;
            // Dc adds catch handlers to this list as child elements are attached; HandleException
            // walks the list in order.
            exceptionHandlers = new Nfv();
            // If no meta attribute is present, the meta item is published under the literal
            // expression "_meta"; a meta attribute below replaces this expression.
            metaExpr = new NON("_meta", node);
            Nfi attributes = element.a.O();
            while (attributes.Fx()) {
                NHp attribute = (NHp)attributes.Fh();
                string name = attribute.f();
                string value = attribute.V();
                // An attribute is skipped when NLH.p holds for its value, so the matching field
                // keeps its default.
                if (NLH.p(value)) {
                    continue;
                }
                // Only this branch tests the NLH.I form of the name, and it tests it as a prefix,
                // so any name whose NLH.I form starts with "op" sets the operation expression k.
                if (NLH.I(name).StartsWith("op")) {
                    k = new NON(value, node);
                } else if (Npe.O(name, "in") || Npe.O(name, "input")) {
                    inputExpr = new NON(value, node);
                } else if (Npe.O(name, "out") || Npe.O(name, "output")) {
                    outputExpr = new NON(value, node);
                } else if (Npe.O(name, "meta")) {
                    metaExpr = new NON(value, node);
                } else if (Npe.O(name, "return") || Npe.O(name, "diff")) {
                    returnExpr = new NON(value, node);
                } else if (Npe.O(name, "format")) {
                    formatExpr = new NON(value, node);
                } else if (Npe.O(name, "cache") || Npe.O(name, "save")) {
                    // The cache or save value must parse through NLH.pd into a feed reference that
                    // is not null and has neither flag p nor flag l set; otherwise the keyword is
                    // rejected.
                    NLD feed = NLH.pd(value);
                    if (feed == null || feed.p || feed.l) {
                        throw new NeA(Yh(), "Invalid attribute name in feed parameter of " + Yh() + " Name used :" + value, node);
                    }
                    // Only the feed's c part is kept. StoreFeed parses feedName again later to get
                    // the key it files the cache under.
                    feedName = feed.c;
                } else if (Npe.O(name, "page")) {
                    pageExpr = new NON(value, node);
                } else if (Npe.O(name, "ignoreprefix")) {
                    ignorePrefix = value;
                } else if (Npe.O(name, "user")) {
                    userExpr = new NON(value, node);
                } else if (Npe.O(name, "authtoken")) {
                    authTokenExpr = new NON(value, node);
                } else if (Npe.O(name, "httpMethod")) {
                    httpMethodExpr = new NON(value, node);
                } else if (Npe.O(name, "password")) {
                    passwordExpr = new NON(value, node);
                } else if (name.StartsWith("sep")) {
                    separatorExpr = new NON(value, node);
                } else if (Npe.O(name, "http_headers")) {
                    httpHeadersExpr = new NON(value, node);
                } else if (Npe.O(name, "authtype")) {
                    authTypeExpr = new NON(value, node);
                    // A literal authtype is checked here while parsing. When authTypeExpr.X() is
                    // true, the check is left to Prepare, which evaluates the expression first.
                    if (!authTypeExpr.X() && !Npe.O(value, "basic") && !Npe.O(value, "digest")) {
                        throw new NeA("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
                    }
                } else if (Npe.O(name, "pagesize")) {
                    pageSizeExpr = new NON(value, node);
                } else if (Npe.O(name, "item")) {
                    // The item attribute points in and out at the same expression. The conflict
                    // check only sees in or out attributes that were handled before item.
                    if (inputExpr != null || outputExpr != null) {
                        throw new NeA(Yh(), "Either parameters in & out or parameter item can be specified, not both.", node);
                    }
                    inputExpr = new NON(value, node);
                    outputExpr = new NON(value, node);
                } else if (Npe.O(name, "proxyHost")) {
                    proxyHostExpr = new NON(value, node);
                } else if (Npe.O(name, "proxyPort")) {
                    proxyPortExpr = new NON(value, node);
                } else if (Npe.O(name, "proxyuser")) {
                    proxyUserExpr = new NON(value, node);
                } else if (Npe.O(name, "proxyPassword")) {
                    proxyPasswordExpr = new NON(value, node);
                } else if (Npe.O(name, "proxyAuthType")) {
                    proxyAuthTypeExpr = new NON(value, node);
                    if (!proxyAuthTypeExpr.X() && !Npe.O(value, "basic") && !Npe.O(value, "digest")) {
                        throw new NeA("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
                    }
                } else if (Npe.O(name, "proxySSLType")) {
                    proxySslTypeExpr = new NON(value, node);
                    // The value is passed through NLH.I before the prefix tests, so for example
                    // "automatic" is accepted because it starts with "auto".
                    value = NLH.I(value);
                    if (!proxySslTypeExpr.X() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel")) {
                        throw new NeA("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", node);
                    }
                } else if (Npe.O(name, "sslEnabledProtocols")) {
                    sslProtocolsExpr = new NON(value, node);
                } else {
                    // Any attribute name not matched above fails construction, naming that
                    // attribute.
                    throw new NeA(Yh(), "Unknown keyword parameter " + name + ".", node);
                }
            }
            // s is assigned only in Prepare, so at this point the op attribute is in effect
            // required.
            if (this.s == null && k == null) {
                throw new NeA(Yh(), "The parameter op must be specified.", node);
            }
            // Setting an HTTP method needs an input item, because Prepare builds the request input
            // from the in expression.
            if (httpMethodExpr != null && inputExpr == null) {
                throw new NeA("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", node);
            }
            // user, password and authtype must all be present or all be absent. For example, user
            // and password without authtype throws here.
            if (!(userExpr == null && passwordExpr == null && authTypeExpr == null || userExpr != null && passwordExpr != null && authTypeExpr != null)) {
                throw new NeA("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", node);
            }
            // The proxy credentials follow the same all-or-none rule: proxyuser, proxyPassword and
            // proxyAuthType.
            if (!(proxyUserExpr == null && proxyPasswordExpr == null && proxyAuthTypeExpr == null || proxyUserExpr != null && proxyPasswordExpr != null && proxyAuthTypeExpr != null)) {
                throw new NeA("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", node);
            }
        }

        /// Store the cached value into the local feed implementation
        protected internal void SaveFeedItem(NDN context) {
            // Saving is skipped when there is no feed name and the run is not effectively paged
            // (not paged, or the operation was skipped), and also whenever items are being
            // replayed from the cache.
            NHy item;
            bool skip = feedName == null && (!paged || operationSkipped) || fromCache;
            if (!skip) {
                // The first save puts a copy of the meta item at index 0, so entry 0 of the saved
                // feed is metadata and the output items follow it.
                if (savedFeed.B() == 0) {
                    item = new NHy(Yh() + " saved feed - meta");
                    item.co(context.m(), false);
                    savedFeed.J(0, (object)item);
                }
                // A failure while copying the current output item is swallowed, and that item is
                // simply not added to the feed.
                try {
                    item = new NHy(Yh() + " saved_feed");
                    item.co(context.R(), false);
                    savedFeed.Add((object)item);
                } catch (Exception) {
                }
            }
        }

        /// Sets whether the output should be cleared. (The default is `false`.)
        public void B(bool h) {
            // ExecChildren reads this flag after running the child keywords, and the code writers
            // embed it in the call they emit.
            clearOutput = h;
        }

        /// <summary>
        /// Writes the formatter's header to the template stream before any item is produced; it
        /// does nothing unless both a formatter and a template writer were set up in Prepare.
        /// </summary>
        protected internal void WriteFormatterHeader(NDN context) {
            if (formatter != null && templateWriter != null) {
                NHy meta = context.m();
                // The operation name is added to the meta item only while the header is being
                // built; the finally block below sets it back to null.
                meta.ct("operation", magicAttributes.cN("_op", true));
                try {
                    try {
                        string header = formatter.ow(new NDp(context.m()), null);
                        if (!NLH.p(header)) {
                            templateWriter.Do(NHc.J(header));
                        }
                    } catch (System.IO.IOException ex) {
                        // IOException is the only exception turned into JB here; any other
                        // exception from the formatter passes through unchanged.
                        throw new JB(Yh(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + NHD.K(ex));
                    }
                } finally {
                    meta.ct("operation", (Nfv)null);
                }
            }
        }

        /// <summary>
        /// Runs once after the body in oa, even when the body threw, so a header that was written
        /// always gets its footer.
        /// </summary>
        protected internal void WriteFormatterFooter() {
            if (formatter != null && templateWriter != null) {
                try {
                    string footer = formatter.Ye();
                    if (!NLH.p(footer)) {
                        templateWriter.Do(NHc.J(footer));
                    }
                } catch (System.IO.IOException) {
                    throw new JB(Yh(), "Unable to write feed formatter output to template stream.");
                }
            }
        }

        /// <summary>
        /// Entry point for running the keyword: it records the source line, pushes this keyword
        /// onto h, runs oa, and pops the keyword again.
        /// </summary>
        public void Dv(NDN h) {
            h.pQ(sourceLine);
            h.n((Ney)this);
            try {
                try {
                    oa(this, h);
                } catch (JB ex) {
                    // Any JB is reported to the context along with this keyword before it is
                    // rethrown; the finally block still pops the keyword.
                    h.E((Ney)this, ex);
                    throw;
                }
            } finally {
                h.X((Ney)this);
            }
        }

        /// 
        /// Executes a callkw node
        /// 
        /// @param h callKWNode
        /// @param o MIRORELIntContext
        /// @throws JB
        /// 
        public static void oa(CallKeyword h, NDN o) {
            // Once set, failed stops last and else from running and stops the feed from being
            // stored.
            bool failed = false;
            try {
                // Prepare must run first. It loads the script s, builds the output, meta and input
                // items, and sets the push flags that the cleanup at the end depends on.
                h.Prepare(o);
                h.WriteFormatterHeader(o);
                try {
                    try {
                        // A return expression takes a separate request path and replaces the
                        // script run and any paging.
                        if (h.returnExpr != null) {
                            h.ExecReturn(o);
                        } else {
                            if (h.paged) {
                                h.ExecPaged(o);
                            }
                            if (!h.operationSkipped) {
                                // Running s is what calls vi back for each item the operation
                                // produces.
                                h.s.oQ(o, false);
                            }
                        }
                    } catch (NeG) {
                    } catch (JB ex) {
                        // The one-element array lets HandleException hand back a JB thrown by a
                        // catch handler. Without one, the original exception is rethrown.
                        JB[] rethrow = new JB[1];
                        failed = !h.HandleException(ex, o, rethrow);
                        if (failed) {
                            if (rethrow[0] == null) {
                                throw;
                            }
                            throw rethrow[0];
                        }
                    } catch (Exception ex) {
                        // Any exception that is not a JB is wrapped in NeA and the catch handlers
                        // never see it. A NeG caught just above is ignored.
                        failed = true;
                        string operationName = h.magicAttributes.cN("_op", true);
                        // Example: for op "list" the message begins "Operation list failed"; when
                        // no _op value is set it begins "Operation failed".
                        if (operationName == null) {
                            operationName = "";
                        } else {
                            operationName += " ";
                        }
                        throw new NeA(h.Yh(), "Operation " + operationName + "failed with the error: " + NHD.K(ex), h.node);
                    }
                } finally {
                    h.WriteFormatterFooter();
                    try {
                        try {
                            // Exactly one of last or else runs, because after Prepare hasItems can
                            // only change from false to true.
                            if (!failed) {
                                if (h.hasItems) {
                                    h.ExecLast(o);
                                }
                                if (!h.hasItems) {
                                    h.ExecElse(o);
                                }
                            }
                        } catch (JB ex) {
                            JB[] rethrow = new JB[1];
                            failed = !h.HandleException(ex, o, rethrow);
                            if (failed) {
                                if (rethrow[0] == null) {
                                    throw;
                                }
                                throw rethrow[0];
                            }
                        }
                    } finally {
                        // Mirrors the skip rule in SaveFeedItem. The feed is stored unless the run
                        // failed, or there is no feed name and the run is not effectively paged.
                        if (!(failed || h.feedName == null && (!h.paged || h.operationSkipped))) {
                            h.StoreFeed(o);
                        }
                        // When a cache directive is set, items were saved instead of processed.
                        // Setting fromCache makes this last vi call send the output item through
                        // ProcessItem.
                        if (h.con != null) {
                            h.magicAttributes.cU(h.con, h.cacheKey);
                            h.fromCache = true;
                            h.vi(o, h.outputItem);
                        }
                    }
                }
            } finally {
                // Each pop is guarded by the flag Prepare sets right after the matching push, so a
                // Prepare that threw partway only undoes what it actually pushed.
                if (h.keywordPushed) {
                    o.q();
                }
                if (h.inputPushed) {
                    o.X();
                }
                if (h.outputPushed) {
                    o.J();
                }
                if (h.outputItemName != null) {
                    o.d().Remove(h.outputItemName);
                }
                if (h.metaItemName != null) {
                    o.d().Remove(h.metaItemName);
                }
                if (h.metaPushed) {
                    o.p();
                }
                // The auth token is restored on every run, whether or not an authtoken attribute
                // replaced it.
                o.l.c = h.previousAuthToken;
                if (h.settingsPushed) {
                    o.I(h.requestSettings);
                }
                // The out expression is evaluated again in the current context to find the name
                // under which the earlier item is put back.
                if (h.outputExpr != null && h.savedOutputItem != null) {
                    string restoredName = NLH.pw(h.outputExpr.J(o));
                    o.d().p(restoredName, h.savedOutputItem);
                }
                if (h.metaExpr != null && h.savedMetaItem != null) {
                    string restoredName = NLH.pw(h.metaExpr.J(o));
                    o.d().p(restoredName, h.savedMetaItem);
                }
            }
        }

        /// <summary>
        /// A delegate takes precedence over the parsed first block; when neither exists, nothing
        /// runs.
        /// </summary>
        protected internal void ExecFirst(NDN context) {
            if (firstDelegate != null) {
                firstDelegate.Invoke(context);
            } else if (firstBlock != null) {
                firstBlock.Dv(context);
            }
        }

        protected internal void ExecLast(NDN context) {
            if (lastDelegate != null) {
                lastDelegate.Invoke(context);
            } else if (lastBlock != null) {
                lastBlock.Dv(context);
            }
        }

        protected internal void ExecElse(NDN context) {
            if (elseDelegate != null) {
                elseDelegate.Invoke(context);
            } else if (elseBlock != null) {
                elseBlock.Dv(context);
            }
        }

        /// <summary>
        /// The delegate replaces both the child loop and the clear-output step.
        /// </summary>
        protected internal void ExecChildren(NDN context) {
            if (childrenDelegate != null) {
                childrenDelegate.Invoke(context);
            } else {
                if (node != null) {
                    Nfv children = node.I();
                    for (int index = 0; index < children.B(); index++) {
                        NHr child = (NHr)children.ba(index);
                        // A child element with no keyword object attached is skipped.
                        Ney childKeyword = (Ney)child.T;
                        if (childKeyword != null) {
                            childKeyword.Dv(context);
                        }
                    }
                }
                if (clearOutput) {
                    // With clearOutput set, the context receives its own output item through pd
                    // after the children have run.
                    context.pd(context.R());
                }
            }
        }

        /// <summary>
        /// Called once for each item the operation produces. itemIndex is 1-based, and items
        /// outside the page still count and still set hasItems.
        /// </summary>
        public void vi(NDN h, NHy o) {
            itemIndex++;
            hasItems = true;
            // Example: page 2 with pageSize 10 accepts itemIndex 11 through 20. When page is 0 or
            // less and no pagesize is given, pageSize stays at -1 and no index is accepted.
            bool inPage = !paged || itemIndex > (page - 1) * pageSize && !(itemIndex > page * pageSize);
            if (inPage && o != null) {
                // Without a cache directive, or while replaying from the cache, the item is
                // processed now; otherwise it is only saved to the feed.
                if (con == null || fromCache) {
                    ProcessItem(h, o);
                } else {
                    SaveFeedItem(h);
                }
            }
        }

        protected internal void ProcessItem(NDN context, NHy item) {
            if (NLM.B(10)) {
                magicAttributes.cU("_index", itemIndex.ToString());
            }
            try {
                try {
                    // The item is pushed as both input and output; the finally block pops both
                    // with X and J.
                    context.py(item);
                    context.pm(item);
                    // The first block runs once per run, before the children of the first item
                    // that falls on the page.
                    if (!firstExecuted) {
                        ExecFirst(context);
                    }
                    firstExecuted = true;
                    ExecChildren(context);
                    if (formatter != null && templateWriter != null) {
                        WriteFormattedItem(item);
                    }
                    // Saving happens after the children and formatter have run, so the feed
                    // records the item as they left it.
                    SaveFeedItem(context);
                } catch (NNZ) {
                } catch (JB ex) {
                    JB[] rethrow = new JB[1];
                    if (!HandleException(ex, context, rethrow)) {
                        if (rethrow[0] == null) {
                            throw;
                        }
                        throw rethrow[0];
                    }
                }
            } finally {
                try {
                    if (finallyBlock != null) {
                        finallyBlock.Dv(context);
                    }
                } finally {
                    // Clearing all attributes of the item is skipped only when context.l is set,
                    // its cmo flag is on and NLM.B(40) is false.
                    if (!(context.l != null && context.l.cmo && !NLM.B(40))) {
                        item.DQ("*");
                    }
                    context.X();
                    context.J();
                }
            }
        }

        protected internal void WriteFormattedItem(NHy item) {
            if (formatter != null && templateWriter != null) {
                try {
                    // The formatter receives an NDp wrapping NHy.B(item, false) rather than the
                    // item itself.
                    string formatted = formatter.tF(new NDp(NHy.B(item, false)));
                    if (!NLH.p(formatted)) {
                        templateWriter.Do(NHc.J(formatted));
                    }
                } catch (System.IO.IOException ex) {
                    throw new JB(Yh(), "Could not write the formatted output as MIRORELTemplate response. The write failed becasue of the following error. " + NHD.K(ex));
                }
            }
        }

        /// <summary>
        /// Returns true when the exception was handled and should be swallowed. When a handler
        /// throws a JB, that JB goes into rethrow[0] and the method returns false.
        /// </summary>
        private bool HandleException(JB exception, NDN context, JB[] rethrow) {
            bool handled;
            if (exceptionDelegate != null) {
                try {
                    handled = exceptionDelegate.Invoke(exception, context);
                } catch (JB ex) {
                    rethrow[0] = ex;
                    handled = false;
                }
            } else {
                bool caught = false;
                try {
                    // Handlers are tried in the order they were attached. Each one receives the
                    // exception and runs, and the loop stops at the first whose H() reports a
                    // catch. With no handlers the method returns false.
                    for (int index = 0; index < exceptionHandlers.B(); index++) {
                        NNv handler = (NNv)exceptionHandlers.bQ(index);
                        handler.m(exception);
                        handler.Dv(context);
                        caught = handler.H();
                        if (caught) {
                            break;
                        }
                    }
                    handled = caught;
                } catch (JB ex) {
                    rethrow[0] = ex;
                    handled = false;
                }
            }
            return handled;
        }

        protected internal void Prepare(NDN context) {
            // The keyword object keeps its state between runs, so every per-run flag and the
            // paging values are reset here before anything is pushed.
            previousAuthToken = context.l.c;
            firstExecuted = false;
            hasItems = false;
            itemIndex = 0;
            outputPushed = false;
            inputPushed = false;
            metaPushed = false;
            keywordPushed = false;
            fromCache = false;
            paged = false;
            pageSize = -1;
            page = 1;
            settingsPushed = false;
            // The operation name is evaluated here and again for requestSettings.R below.
            string operation = k.J(context);
            try {
                magicAttributes.ct("_op", operation);
                this.s = NLH.T(context, scriptDirectory, operation);
            } catch (JB ex) {
                throw new NeA(Yh(), "Unable to load the operation " + operation + "." + ex.V(), node);
            }
            // A cache directive without a feed name uses the feed "feed".
            if (con != null && feedName == null) {
                feedName = "feed";
            }
            requestSettings.R = k.J(context);
            if (userExpr != null) {
                requestSettings.F = userExpr.J(context);
            }
            if (passwordExpr != null) {
                requestSettings.x = passwordExpr.J(context);
            }
            if (authTokenExpr != null) {
                requestSettings.s = authTokenExpr.J(context);
                context.l.c = requestSettings.s;
            }
            if (httpMethodExpr != null) {
                requestSettings.O = httpMethodExpr.J(context);
            }
            if (authTypeExpr != null) {
                string authType = authTypeExpr.J(context);
                // The authtype is checked again after evaluation, because an expression whose X()
                // is true skipped the check at construction. basic becomes 0 and digest becomes 1.
                if (Npe.O(authType, "basic")) {
                    requestSettings.I = 0;
                } else if (Npe.O(authType, "digest")) {
                    requestSettings.I = 1;
                } else {
                    throw new NeA("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
                }
            }
            if (httpHeadersExpr != null) {
                requestSettings.l = httpHeadersExpr.J(context);
            }
            if (proxyHostExpr != null) {
                requestSettings.cnb = proxyHostExpr.J(context);
            }
            if (proxyPortExpr != null) {
                requestSettings.r = NLH.S(proxyPortExpr.J(context));
            }
            if (proxyUserExpr != null) {
                requestSettings.V = proxyUserExpr.J(context);
            }
            if (proxyPasswordExpr != null) {
                requestSettings.g = proxyPasswordExpr.J(context);
            }
            if (proxyAuthTypeExpr != null) {
                string proxyAuthType = proxyAuthTypeExpr.J(context);
                if (Npe.O(proxyAuthType, "basic")) {
                    requestSettings.B = 0;
                } else if (Npe.O(proxyAuthType, "digest")) {
                    requestSettings.B = 1;
                } else {
                    throw new NeA("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", node);
                }
            }
            if (proxySslTypeExpr != null) {
                // The evaluated SSL type is passed through NLH.I and then prefix-matched to auto
                // 0, always 1, never 2 or tunnel 3.
                string sslType = NLH.I(proxySslTypeExpr.J(context));
                if (sslType.StartsWith("auto")) {
                    requestSettings.cnc = 0;
                } else if (sslType.StartsWith("always")) {
                    requestSettings.cnc = 1;
                } else if (sslType.StartsWith("never")) {
                    requestSettings.cnc = 2;
                } else if (sslType.StartsWith("tunnel")) {
                    requestSettings.cnc = 3;
                } else {
                    throw new NeA("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", node);
                }
            }
            if (context.l != null) {
                // SSL protocols default to the context's cmv value; an sslEnabledProtocols
                // attribute replaces that default.
                requestSettings.K = context.l.cmv;
            }
            if (sslProtocolsExpr != null) {
                requestSettings.K = NLH.pL(sslProtocolsExpr.J(context));
            }
            // settingsPushed is set right after the push so that oa hands requestSettings back
            // through context.I.
            context.p(requestSettings);
            settingsPushed = true;
            if (pageExpr != null) {
                string pageValue = pageExpr.J(context);
                // A page value that passes NLH.py turns on paging. A positive page gets pageSize
                // 10, or the pagesize value when that is positive.
                if (NLH.py(pageValue)) {
                    page = NLH.S(pageValue);
                    if (page > 0) {
                        pageSize = 10;
                        if (pageSizeExpr != null) {
                            int size = NLH.S(pageSizeExpr.J(context));
                            if (size > 0) {
                                pageSize = size;
                            }
                        }
                    }
                    paged = true;
                }
            }
            // pagesize alone also turns on paging and recomputes page and pageSize. Example:
            // pagesize 25 with no page gives page 1 and items 1 through 25.
            if (pageSizeExpr != null) {
                string pageValue = pageExpr != null ? pageExpr.J(context) : "1";
                if (NLH.py(pageValue)) {
                    page = NLH.S(pageValue);
                } else {
                    page = 1;
                }
                int size = NLH.S(pageSizeExpr.J(context));
                if (size > 0) {
                    pageSize = size;
                } else {
                    pageSize = 10;
                }
                paged = true;
            }
            if (formatExpr != null) {
                formatter = context.J(formatExpr.J(context));
            }
            context.pO(this);
            keywordPushed = true;
            templateWriter = context.A();
            // The output item name comes from cpf and the meta item name from cox, resolved
            // through context.pp; oa removes both names afterwards.
            outputItemName = context.pp(cpf);
            outputItem = context.S(outputItemName);
            if (ignorePrefix != null) {
                Nfv prefixes = NLH.Ek(ignorePrefix, ",");
                if (prefixes.B() > 0) {
                    outputItem.d(prefixes);
                }
            }
            outputItem.YG();
            outputItem.Dr(magicAttributes);
            metaItemName = context.pp(cox);
            metaItem = context.S(metaItemName);
            if (inputExpr != null) {
                // The listed inputs are visited from last to first. Each must exist, and all of
                // its attribute values are copied into the single inputReference item.
                Nfv inputNames = NLH.Ek(inputExpr.J(context), null);
                inputReference = new NHy(Yh() + " input_reference");
                for (int index = inputNames.B() - 1; index >= 0; index--) {
                    NHy input = context.A((string)inputNames.bQ(index));
                    if (input == null) {
                        throw new NeA(Yh(), "Item " + inputExpr.J(context) + " used as an input item does not exist.", node);
                    }
                    Nfv attributeNames = input.cw("*", true);
                    for (int attributeIndex = 0; attributeIndex < attributeNames.B(); attributeIndex++) {
                        string attributeName = (string)attributeNames.bQ(attributeIndex);
                        Nfv values = input.ck(attributeName, true);
                        inputReference.ct(attributeName, values);
                    }
                }
            }
            if (outputExpr != null) {
                string outputName = NLH.pw(outputExpr.J(context));
                // The item already registered under the out name is kept for oa to restore. It is
                // merged into outputItem, and outputItem then takes its place under that name.
                savedOutputItem = context.S(outputName);
                outputItem.Dr(savedOutputItem);
                context.d().p(outputName, outputItem);
            }
            if (metaExpr != null) {
                string metaName = NLH.pw(metaExpr.J(context));
                savedMetaItem = context.S(metaName);
                metaItem.Dr(savedMetaItem);
                context.d().p(metaName, metaItem);
            }
            if (feedName != null || paged) {
                savedFeed = new Nfv();
                // Example: feed "f", op "list?a=1" and a derived string "b=2" give
                // "f/list?a=1&b=2" before NLH.H is applied. With no feed name the key begins with
                // "/".
                cacheKey = feedName + "/" + k.J(context);
                string query = NLH.X(context.T());
                if (!query.Equals("")) {
                    int queryStart = cacheKey.IndexOf('?');
                    cacheKey = cacheKey + (queryStart == -1 ? "?" : "&") + query;
                }
                cacheKey = "rsbcache://local/mem/" + NLH.H(cacheKey);
            }
            // The input, output and meta items are pushed in that order; oa pops them using the
            // matching flags.
            if (inputReference != null) {
                context.py(inputReference);
                inputPushed = true;
            }
            if (outputItem != null) {
                context.pm(outputItem);
                outputPushed = true;
            }
            if (metaItem != null) {
                context.pw(metaItem);
                metaPushed = true;
            }
            outputItem.Dr(context.T());
        }

        protected internal void ExecPaged(NDN context) {
        }

        protected internal void ExecReturn(NDN context) {
            // The request is built from the script file name and the operation, and its F value is
            // resolved through NLH.Ej from the return expression.
            NOf request = new NOf(NLH.K(scriptFile), k.J(context));
            request.m = NOf.Y;
            request.u = NOf.T;
            request.F = NLH.Ej(context, returnExpr.J(context));
            request.ctv = true;
            request.J(context);
            // Results are read from index 1 up to W() minus 1, so index 0 is never emitted. Each
            // result is copied into outputItem, passed to context.pv and then cleared.
            for (int index = 1; index < request.W(); index++) {
                outputItem.co(request.R(index), false);
                context.pv(outputItem);
                outputItem.DQ("*");
            }
        }

        public void Dc(NHr h) {
            // Children are routed by the type of their keyword object. Catch handlers are
            // collected in a list, while else, first and last keep only the last one attached.
            if (h.T is NNv) {
                node.A(h);
                exceptionHandlers.bF(h.T);
            } else if (h.T is NOL) {
                node.A(h);
                elseBlock = (NOL)h.T;
            } else if (h.T is NOX) {
                node.A(h);
                firstBlock = (NOX)h.T;
            } else if (h.T is NDu) {
                node.A(h);
                lastBlock = (NDu)h.T;
            } else if (h.T is NOr) {
                // Only finally rejects a repeat. The child is attached to node only after the
                // check passes.
                if (finallyBlock == null) {
                    finallyBlock = (NOr)h.T;
                } else {
                    throw new NeA(NDw.p(Yh(), "script"), NDw.p(Yh(), "finally") + " can not be repeated within a " + NDw.p(Yh(), "script") + " section.", node);
                }
                node.A(h);
            }
        }

        /// <summary>
        /// Files the cache key in the _feeds item under the feed's B part, and stores the saved
        /// items in context.cuv under that key. With no feed name, nothing is stored.
        /// </summary>
        protected internal void StoreFeed(NDN context) {
            if (feedName != null) {
                NLD feed = NLH.pd(feedName);
                NHy feeds = context.S("_feeds");
                feeds.cG(feed.B, cacheKey);
                context.cuv.p(cacheKey, savedFeed);
            }
        }

        public string Yh() {
            string name = keywordName;
            return name;
        }

        /// <summary>
        /// Chooses the output form by the writer's runtime type; any other writer receives just the
        /// keyword name through z.
        /// </summary>
        public void DM(NKZ h) {
            if ((object)h is NLK) {
                WriteJavaCode((NLK)(object)h);
            } else if ((object)h is NLL) {
                WriteCallCode((NLL)(object)h);
            } else if ((object)h is NLe) {
                WriteLowerCaseCallCode((NLe)(object)h);
            } else {
                h.z(Yh());
            }
        }

        private void WriteJavaCode(NLK writer) {
            if (node != null) {
                writer.p(node).I();
            }
            writer.B("MIRORELCallKeyWord.Exec(");
            // The fields are passed to writer.R in this fixed order, with two literal strings in
            // the 19th and 20th places.
            object[] arguments = new object[] {
                Yh(),
                k,
                inputExpr,
                outputExpr,
                metaExpr,
                returnExpr,
                formatExpr,
                feedName,
                pageExpr,
                ignorePrefix,
                userExpr,
                authTokenExpr,
                httpMethodExpr,
                passwordExpr,
                separatorExpr,
                httpHeadersExpr,
                authTypeExpr,
                pageSizeExpr,
                "getWorkingDirectory()",
                "getFileBeingParsed()",
                proxyHostExpr,
                proxyPortExpr,
                proxyUserExpr,
                proxyPasswordExpr,
                proxyAuthTypeExpr,
                proxySslTypeExpr,
                clearOutput,
                sslProtocolsExpr
            };
            writer.R("MIRORELCallKeyWord", arguments);
            Nfv children = node.I();
            // A body is emitted only if there is a first, last or else block, any child element,
            // or any catch handler.
            bool hasBlocks = !(firstBlock == null && children.B() <= 0 && lastBlock == null && elseBlock == null && !(exceptionHandlers.B() > 0));
            if (hasBlocks) {
                writer.C(1).B("/*@*/) {/*@*/").I().L();
                if (firstBlock != null) {
                    writer.B("/*@*/protected void execFirst/*@*//*#, delegate#*/(MIRORELIntContext ").B(writer.E()).B(") throws MIRORELException {").I().L();
                    firstBlock.DM(writer);
                    writer.B().B("}").I();
                    writer.K();
                } else {
                    writer.B("/*#, null#*/");
                }
                if (children.B() > 0) {
                    writer.B("/*@*/protected void execChildren/*@*//*#, delegate#*/(MIRORELIntContext ").B(writer.E()).B(") throws MIRORELException {").I().L();
                    Nfi childIterator = children.O();
                    while (childIterator.Fx()) {
                        NHr child = (NHr)childIterator.Fh();
                        Ney childKeyword = (Ney)child.T;
                        if (childKeyword != null) {
                            childKeyword.DM(writer);
                        }
                    }
                    writer.B().B("}").I();
                    writer.K();
                } else {
                    writer.B("/*#, null#*/");
                }
                if (lastBlock != null) {
                    writer.B("/*@*/protected void execLast/*@*//*#, delegate#*/(MIRORELIntContext ").B(writer.E()).B(") throws MIRORELException {").I().L();
                    lastBlock.DM(writer);
                    writer.B().B("}").I();
                    writer.K();
                } else {
                    writer.B("/*#, null#*/");
                }
                if (elseBlock != null) {
                    writer.B("/*@*/protected void execElse/*@*//*#, delegate#*/(MIRORELIntContext ").B(writer.E()).B(") throws MIRORELException {").I().L();
                    elseBlock.DM(writer);
                    writer.B().B("}").I();
                    writer.K();
                } else {
                    writer.B("/*#, null#*/");
                }
                if (exceptionHandlers.B() > 0) {
                    writer.B("/*@*/protected boolean processException/*@*//*#, delegate#*/(MIRORELException " + writer.T("exr") + ", MIRORELIntContext ").B(writer.E()).B(") throws MIRORELException {").I().L();
                    // The emitted handler method starts caughtEx at false, places the handlers'
                    // emitted code between the markers and returns caughtEx. After that, both
                    // names taken from writer.T are passed to writer.n.
                    writer.B("boolean ").B(writer.T("caughtEx")).B(" = false").J();
                    writer.B("/*##if !OFFICE365#*/").I();
                    for (int index = 0; index < exceptionHandlers.B(); index++) {
                        NNv handler = (NNv)exceptionHandlers.bQ(index);
                        handler.DM(writer);
                    }
                    writer.B("/*##endif#*/").I();
                    writer.B("return caughtEx").J();
                    writer.B().B("}").I().I();
                    writer.n("caughtEx");
                    writer.n("exr");
                    writer.K();
                } else {
                    writer.B("/*#, null#*/");
                }
                writer.B().B("/*@*/}/*@*//*#)#*/");
            } else {
                writer.C(1).B("/*#, null, null, null, null, null#*/)");
            }
            writer.B(", ").B(writer.d()).B(")").J();
        }

        private void WriteCallCode(NLL writer) {
            if (!k.X()) {
                // When k.X() is false, k is evaluated with a null context and emitted as a quoted
                // literal. ToLower on the fragment turns the flag into, for example, "false".
                writer.B(writer.d()).B(".Call(\"").B(k.J(null)).B(("\", " + clearOutput).ToLower()).B(")").J();
            } else {
                // When k.X() is true, the expression text is emitted inside an Eval call so it is
                // evaluated when the emitted code runs.
                writer.B(writer.d()).B(".Call(").B(writer.d()).B("Eval(").B(k.ToString()).B(("), " + clearOutput).ToLower()).B(")").J();
            }
        }

        private void WriteLowerCaseCallCode(NLe writer) {
            if (!k.X()) {
                // Same as WriteCallCode, except the emitted method names are call and eval in
                // lower case.
                writer.B(writer.d()).B(".call(\"").B(k.J(null)).B(("\", " + clearOutput).ToLower()).B(")").J();
            } else {
                writer.B(writer.d()).B(".call(").B(writer.d()).B("eval(").B(k.ToString()).B(("), " + clearOutput).ToLower()).B(")").J();
            }
        }

        /// <summary>
        /// The keyword is registered under call, mirorel:call, api:call and arc:call.
        /// </summary>
        internal static NDw Definition = new NDw("call", "mirorel:call", "api:call", "arc:call", new string[0]);

        /// The `catch` handlers of this keyword.
        protected internal Nfv exceptionHandlers;

        /// A `return` (or `diff`) expression.
        protected internal NON returnExpr;

        /// A `page` expression
        protected internal NON pageExpr;

        /// A `pagesize` expression
        protected internal NON pageSizeExpr;

        /// A boolean to indicate that the operation produced at least one item.
        protected internal bool hasItems;

        /// A `input_reference` node.
        protected internal NHy inputReference;

        /// An `in` expression.
        protected internal NON inputExpr;

        /// The item holding the output metadata.
        protected internal NHy metaItem;

        /// An `meta` expression.
        protected internal NON metaExpr;

        /// An `http_method` expression.
        protected internal NON httpMethodExpr;

        /// The element this keyword was built from.
        protected internal NHr node;

        /// The item previously registered under the `meta` name.
        protected internal NHy savedMetaItem;

        /// The item previously registered under the `out` name.
        protected internal NHy savedOutputItem;

        /// The output item.
        protected internal NHy outputItem;

        /// An `out` expression.
        protected internal NON outputExpr;

        ///< A string name that is used as the name of the call "operation".
        public NON k;

        /// A `http_headers` expression representing all other http headers.
        protected internal NON httpHeadersExpr;

        /// A `password` expression.
        protected internal NON passwordExpr;

        /// A boolean indicating whether this keyword was pushed onto the context.
        protected internal bool keywordPushed;

        /// A boolean indicating whether the input item was pushed onto the context.
        protected internal bool inputPushed;

        /// A boolean indicating whether the meta item was pushed onto the context.
        protected internal bool metaPushed;

        /// A boolean indicating whether the output item was pushed onto the context.
        protected internal bool outputPushed;

        /// A `user` expression.
        protected internal NON userExpr;

        /// An `authtoken` expression.
        protected internal NON authTokenExpr;
        /// <summary>
        /// A comma-separated list. Prepare splits it with NLH.Ek and applies the parts to the
        /// output item when there is at least one.
        /// </summary>
        private string ignorePrefix;
        private string keywordName = null;
        protected internal string metaItemName = null;
        protected internal string outputItemName = null;

        /// An `authtype` expression.
        protected internal NON authTypeExpr = null;
        /// <summary>
        /// There can be at most one finally block (Dc enforces this). It runs after every item in
        /// ProcessItem, even when processing threw.
        /// </summary>
        protected internal NOr finallyBlock = null;

        /// A boolean that indicates whether the `call` output should be cleared after the
        /// eval of the statement.
        private bool clearOutput = false;

        ///< A cache directive.
        public string con = null;

        /// <summary>
        /// Reset by Prepare and set by oa just before the cached replay. While it is true, vi
        /// processes items and SaveFeedItem skips them.
        /// </summary>
        protected internal bool fromCache = false;
        protected internal Ney elseBlock = null;
        /// <summary>
        /// Keeps the first block to one run per execution; Prepare resets it.
        /// </summary>
        protected internal bool firstExecuted = false;

        /// The name of the feed the results are saved to.
        protected internal string feedName = null;
        protected internal NOX firstBlock = null;
        /// <summary>
        /// Resolved in Prepare from the evaluated format expression; the header, item and footer
        /// writes all need both this and templateWriter.
        /// </summary>
        protected internal NLA formatter = null;

        /// A `format` expression.
        protected internal NON formatExpr = null;
        /// <summary>
        /// When true, oa does not run s, and the feed save and store steps treat the run as
        /// unpaged.
        /// </summary>
        protected internal bool operationSkipped = false;
        /// <summary>
        /// A 1-based count of the items seen by vi, including those outside the page.
        /// </summary>
        protected internal int itemIndex = 0;
        protected internal NDu lastBlock = null;
        protected internal int sourceLine = 1;

        /// A node containing the magic attributes of the call.
        protected internal NHy magicAttributes = new NHy("mirorel:call magicattrs", false, false);
        /// <summary>
        /// Default name of the meta item, resolved through context.pp in Prepare.
        /// </summary>
        public string cox = "_meta";

        /// A script that contains the one particular call action.
        public NNK s = null;
        protected internal string label = null;
        /// <summary>
        /// Default name of the output item, resolved through context.pp in Prepare.
        /// </summary>
        public string cpf = "_out";
        protected internal int page = 1;
        /// <summary>
        /// -1 until Prepare turns on paging with a page size.
        /// </summary>
        protected internal int pageSize = -1;
        protected internal bool paged = false;
        protected internal NNe templateWriter = null;
        /// <summary>
        /// Created in Prepare only when there is a feed name or paging is on. Entry 0 is the meta
        /// copy and the output items follow.
        /// </summary>
        protected internal Nfv savedFeed = null;
        /// <summary>
        /// Built in Prepare from the feed name, the operation and the derived query string. oa uses
        /// it for the cached replay and StoreFeed files the feed under it.
        /// </summary>
        protected internal string cacheKey = null;
        /// <summary>
        /// The context's auth token from before the run; oa puts it back after every run.
        /// </summary>
        private string previousAuthToken = null;
        /// <summary>
        /// One settings object reused across runs. Prepare fills it and pushes it, and oa hands it
        /// back through context.I.
        /// </summary>
        private NLq requestSettings = new NLq();
        private bool settingsPushed = false;
        /// <summary>
        /// Read only when the keyword is emitted by WriteJavaCode.
        /// </summary>
        private NON separatorExpr = null;
        private string scriptDirectory = null;
        private string scriptFile = null;
        private NON proxyHostExpr = null;
        private NON proxyPortExpr = null;
        private NON proxyUserExpr = null;
        private NON proxyPasswordExpr = null;
        private NON proxyAuthTypeExpr = null;
        private NON proxySslTypeExpr = null;
        private NON sslProtocolsExpr = null;
        /// <summary>
        /// When a delegate is set, the matching Exec method, or HandleException, uses it instead of
        /// the parsed block or handler list.
        /// </summary>
        private NHN firstDelegate = null;
        private NHN lastDelegate = null;
        private NHN elseDelegate = null;
        private NHN childrenDelegate = null;
        private NHH exceptionDelegate = null;
    }
}
