/*
 * Runs one call element: it loads a named operation, runs it against the context, and feeds the
 * resulting records through the element's children. The constructor turns attributes into mSS
 * parameters and rejects unknown or inconsistent combinations. Initialize resets per-run state,
 * evaluates the parameters into CallSettings, and works out paging. It also opens the input,
 * output and meta scopes and builds the feed cache key. Execute then runs the operation or
 * CopyReturnItems, calls ProcessRecord/ProcessItem per record, and unwinds in a finally block
 * using flags Initialize set. Errors pass through HandleError to the CatchHandlers, and one left
 * unhandled sits in PendingError until rethrown.
 */
using System;
using System.IO;
using mpq150Q;
using mSI150I;

namespace App.Channels
{
    internal class RsbCallOperation : mPN, mAg, mPS
    {
        /// <summary>
        /// Name returned by context.t(MetaName) in Initialize; Execute's finally passes it to
        /// context.D().R.
        /// </summary>
        protected internal string MetaVariableName = null;

        /// <summary>
        /// Name returned by context.t(OutName) in Initialize; released the same way as
        /// MetaVariableName.
        /// </summary>
        protected internal string OutputVariableName = null;

        protected internal mSS AuthType = null;

        protected internal mSl FinallyScript = null;

        /// <summary>
        /// CatchHandler objects in the order AddChild received them; HandleError tries them in this
        /// order.
        /// </summary>
        protected internal ObjectList CatchHandlers;

        /// <summary>
        /// Set by the return or diff attribute; when present Execute runs CopyReturnItems instead
        /// of LoadedOperation.HH.
        /// </summary>
        protected internal mSS ReturnItem;

        /// <summary>
        /// When true, ProcessItem hands context.h() to context.nj after the children of each item
        /// have run.
        /// </summary>
        private bool SuppressResponse = false;

        protected internal mSS PageParam;

        protected internal mSS PageSizeParam;

        /// <summary>
        /// Set by ProcessRecord for every record, including ones paging skips; Execute runs
        /// ChildLoop when true and ResponseHandler when false.
        /// </summary>
        protected internal bool ItemWritten;

        /// <summary>
        /// Taken from the parsed cache/save attribute, or defaulted to "feed" by Initialize when
        /// FeedName is set; non-null enables feed saving and registration.
        /// </summary>
        protected internal string FeedAttribute = null;

        protected internal mSc Separator = null;

        protected internal mwh Formatter = null;

        protected internal mSS FormatParameter = null;

        /// <summary>
        /// When true, Execute does not call LoadedOperation.HH and paging alone no longer makes
        /// SaveFeed or RegisterFeed act.
        /// </summary>
        protected internal bool SkipFeedPaging = false;

        /// <summary>
        /// One-based count of records seen in the current run, reset by Initialize and published as
        /// _index.
        /// </summary>
        protected internal int RecordIndex = 0;

        protected internal mOD ChildLoop = null;

        /// <summary>
        /// Copied from Element.cbm and passed to context.nb at the start of each run.
        /// </summary>
        protected internal int Depth = 1;

        /// <summary>
        /// Holds _op, _index, _separator and the FeedName entry; Initialize links it into
        /// OutputReference.
        /// </summary>
        protected internal mAN MagicAttributes = new mAN("rsb:call magicattrs");

        public string MetaName = "_meta";

        public mPY LoadedOperation = null;

        protected internal mAN InputReference;

        protected internal mSS InParameter;

        protected internal mAN MetaDocument;

        protected internal mSS MetaParameter;

        protected internal mSS HttpMethod;

        protected internal mUf Element;

        protected internal mAN MetaVariable;

        protected internal mAN OutVariable;

        protected internal mAN OutputReference;

        protected internal mSS OutParameter;

        public mSS Operation = null;

        protected internal mSS HttpHeaders;

        protected internal mSS Password;

        protected internal bool IsOpen;

        protected internal bool HasInputScope;

        protected internal bool NeedsCleanup;

        protected internal bool HasOutputScope;

        protected internal mSS User;

        protected internal mSS AuthToken;

        public string FeedName = null;

        protected internal string PendingName = null;

        public string OutName = "_out";

        /// <summary>
        /// Requested page number; with PageSizeLimit it selects which record indexes ProcessRecord
        /// lets through.
        /// </summary>
        protected internal int PageCount = 1;

        /// <summary>
        /// Stays -1 unless Initialize turns paging on, where it becomes the page size (default 10).
        /// </summary>
        protected internal int PageSizeLimit = -1;

        protected internal bool IsPaged = false;

        protected internal bool FeedStored = false;

        protected internal mPN ResponseHandler = null;

        /// <summary>
        /// Error that no catch handler claimed, or that a handler itself threw; ProcessItem and
        /// Execute rethrow it after their cleanup.
        /// </summary>
        protected internal XmlBuildException PendingError = null;

        /// <summary>
        /// False until the first item of a run; it decides whether that item gets an empty
        /// separator.
        /// </summary>
        protected internal bool SeparatorWritten = false;

        protected internal mPh ResponseStream = null;

        protected internal ObjectList SavedFeedList = null;

        /// <summary>
        /// Key under which RegisterFeed stores SavedFeedList; it is built in Initialize and also
        /// written under FeedName.
        /// </summary>
        protected internal string FeedCacheKey = null;

        /// <summary>
        /// Value of context.P.bfo at the start of Initialize; Execute's finally restores it because
        /// Initialize may overwrite it with the auth token.
        /// </summary>
        private string SavedAuthToken = null;

        /// <summary>
        /// Filled from the evaluated parameters in Initialize and passed to context.S; the finally
        /// passes it to context.c only if SettingsPushed is set.
        /// </summary>
        private mwe CallSettings = new mwe();

        private bool SettingsPushed = false;

        /// <summary>
        /// Raw comma-separated text, split only in Initialize.
        /// </summary>
        private string IgnorePrefix;

        /// <summary>
        /// Set by any attribute whose name starts with "sep", tested case-sensitively, unlike the
        /// op test.
        /// </summary>
        private mSS SeparatorParameter = null;

        private mSS ProxyHost = null;

        private mSS ProxyPort = null;

        private mSS ProxyUser = null;

        private mSS ProxyPassword = null;

        private mSS ProxyAuthType = null;

        private mSS ProxySslType = null;

        public RsbCallOperation()
        {
        }

        /// <summary>
        /// Attributes for which mwP.G(value) returns true are skipped before any name check, so
        /// such an attribute is never rejected even with an unknown name.
        /// </summary>
        public RsbCallOperation(mUf node)
        {
            this.ItemWritten = false;
            this.Element = node;
            this.Depth = this.Element.cbm;
            this.CatchHandlers = new ObjectList();
            // Defaults the meta target to "_meta", so a meta variable is bound on every run unless
            // a meta attribute changes it.
            this.MetaParameter = new mSS("_meta", this.Element);
            MapCursor cursor = node.cbg.k();
            while (cursor.vU())
            {
                mUT attribute = (mUT)cursor.vr();
                string name = attribute.k();
                string value = attribute.u();
                if (!mwP.G(value))
                {
                    // Tested first and case-insensitively by prefix, so any attribute whose
                    // lowered name starts with "op" selects the operation.
                    if (name.ToLower().StartsWith("op"))
                    {
                        this.Operation = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "in") || TextSlice.a(name, "input"))
                    {
                        this.InParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "out") || TextSlice.a(name, "output"))
                    {
                        this.OutParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "meta"))
                    {
                        this.MetaParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "return") || TextSlice.a(name, "diff"))
                    {
                        this.ReturnItem = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "format"))
                    {
                        this.FormatParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "cache") || TextSlice.a(name, "save"))
                    {
                        // The value must parse through mwP.Gk with neither j nor N set; only its c
                        // part is kept as the feed attribute.
                        mwS feed = mwP.Gk(value);
                        if (feed == null || feed.j || feed.N)
                        {
                            throw new mAU("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, this.Element);
                        }
                        this.FeedAttribute = feed.c;
                    }
                    else if (TextSlice.a(name, "page"))
                    {
                        this.PageParam = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "ignoreprefix"))
                    {
                        this.IgnorePrefix = value;
                    }
                    else if (TextSlice.a(name, "user"))
                    {
                        this.User = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "authtoken"))
                    {
                        this.AuthToken = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "httpMethod"))
                    {
                        this.HttpMethod = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "password"))
                    {
                        this.Password = new mSS(value, this.Element);
                    }
                    else if (name.StartsWith("sep"))
                    {
                        this.SeparatorParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "http_headers"))
                    {
                        this.HttpHeaders = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "authtype"))
                    {
                        this.AuthType = new mSS(value, this.Element);
                        // Checked here only when AuthType.l() is false; Initialize checks the
                        // evaluated value again.
                        if (!this.AuthType.l() && !TextSlice.a(value, "basic") && !TextSlice.a(value, "digest"))
                        {
                            throw new mAU("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
                        }
                    }
                    else if (TextSlice.a(name, "pagesize"))
                    {
                        this.PageSizeParam = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "item"))
                    {
                        // Only in/out attributes that came before item trigger this error; item
                        // then sets both parameters to the same value.
                        if (this.InParameter != null || this.OutParameter != null)
                        {
                            throw new mAU("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", this.Element);
                        }
                        this.InParameter = new mSS(value, this.Element);
                        this.OutParameter = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "proxyHost"))
                    {
                        this.ProxyHost = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "proxyPort"))
                    {
                        this.ProxyPort = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "proxyuser"))
                    {
                        this.ProxyUser = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "proxyPassword"))
                    {
                        this.ProxyPassword = new mSS(value, this.Element);
                    }
                    else if (TextSlice.a(name, "proxyAuthType"))
                    {
                        this.ProxyAuthType = new mSS(value, this.Element);
                        if (!this.ProxyAuthType.l() && !TextSlice.a(value, "basic") && !TextSlice.a(value, "digest"))
                        {
                            throw new mAU("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
                        }
                    }
                    else
                    {
                        // The final branch: any name not matched above, other than proxySSLType,
                        // is rejected here.
                        if (!TextSlice.a(name, "proxySSLType"))
                        {
                            throw new mAU("rsb:call", "Unknown keyword parameter " + name + ".", this.Element);
                        }
                        this.ProxySslType = new mSS(value, this.Element);
                        // Lowered before the prefix test, so "Automatic" or "TUNNEL" pass, while
                        // "auto" and "automatic" are treated alike.
                        value = value.ToLower();
                        if (!this.ProxySslType.l() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
                        {
                            throw new mAU("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.Element);
                        }
                    }
                }
            }
            // LoadedOperation is still null during construction, so this effectively requires an
            // op attribute.
            if (this.LoadedOperation == null && this.Operation == null)
            {
                throw new mAU("rsb:call", "The parameter op must be specified.", this.Element);
            }
            if (this.HttpMethod != null && this.InParameter == null)
            {
                throw new mAU("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", this.Element);
            }
            // All-or-none rule: for example user and password without authtype throws, and so does
            // authtype alone.
            if ((this.User != null || this.Password != null || this.AuthType != null) && (this.User == null || this.Password == null || this.AuthType == null))
            {
                throw new mAU("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", this.Element);
            }
            // Same all-or-none rule for the three proxy credential parameters.
            if ((this.ProxyUser != null || this.ProxyPassword != null || this.ProxyAuthType != null) && (this.ProxyUser == null || this.ProxyPassword == null || this.ProxyAuthType == null))
            {
                throw new mAU("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", this.Element);
            }
        }

        protected internal void SaveFeed(mOO context)
        {
            // Returns when there is no feed attribute and paging is not active (or SkipFeedPaging
            // is set), or once FeedStored is set.
            if (this.FeedAttribute == null && (!this.IsPaged || this.SkipFeedPaging) || this.FeedStored)
            {
                return;
            }
            // The first save of a run puts a node built from context.S() at index 0 ahead of all
            // record nodes.
            if (this.SavedFeedList.W() == 0)
            {
                mAN metaNode = new mAN("rsb:call saved feed - meta");
                metaNode.Hm(context.S(), false);
                this.SavedFeedList.l(0, metaNode);
            }
            // Any exception while appending a record node is swallowed, so that record is simply
            // not added to the saved list.
            try
            {
                mAN feedNode = new mAN("rsb:call saved_feed");
                feedNode.Hm(context.h(), false);
                this.SavedFeedList.Add(feedNode);
            }
            catch (Exception)
            {
            }
        }

        public void SetSuppressResponse(bool suppress)
        {
            this.SuppressResponse = suppress;
        }

        protected internal void WriteOperationOutput(mOO context)
        {
            if (this.Formatter == null || this.ResponseStream == null)
            {
                return;
            }
            mAN eventData = context.S();
            // Exposes the current _op value under "operation" only while the formatter runs; the
            // finally removes it again even if writing fails.
            eventData.HY("operation", this.MagicAttributes.Hr("_op", true));
            try
            {
                // The formatter's BY output is written through mqB.R unless mwP.G rejects it; an
                // IOException becomes an XmlBuildException.
                string text = this.Formatter.BY(new mOU(context.S()), null);
                if (!mwP.G(text))
                {
                    this.ResponseStream.vr(mqB.R(text));
                }
            }
            catch (IOException inner)
            {
                throw new XmlBuildException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + mUg.x(inner));
            }
            finally
            {
                eventData.HY("operation", (ObjectList)null);
            }
        }

        protected internal void WriteFeedOutput()
        {
            if (this.Formatter == null || this.ResponseStream == null)
            {
                return;
            }
            try
            {
                // Writes the formatter's FU output once after the operation has run, with the same
                // write and IOException handling as the per-item path.
                string text = this.Formatter.FU();
                if (!mwP.G(text))
                {
                    this.ResponseStream.vr(mqB.R(text));
                }
            }
            catch (IOException)
            {
                throw new XmlBuildException("rsb:call", "Unable to write feed formatter output to template stream.");
            }
        }

        public virtual void Execute(mOO context)
        {
            try
            {
                // Initialize must come first: it sets the flags the finally block reads to decide
                // which scopes to unwind.
                this.Initialize(context);
                this.WriteOperationOutput(context);
                try
                {
                    // A return/diff call copies rows from a query into the output instead of
                    // running the loaded operation.
                    if (this.ReturnItem != null)
                    {
                        this.CopyReturnItems(context);
                    }
                    else
                    {
                        if (this.IsPaged)
                        {
                            this.BeginOperation(context);
                        }
                        if (!this.SkipFeedPaging)
                        {
                            this.LoadedOperation.HH(context, false);
                        }
                    }
                }
                catch (mAx)
                {
                }
                catch (XmlBuildException ex)
                {
                    if (!(ex is mAx))
                    {
                        this.HandleError(context, ex);
                    }
                }
                catch (Exception inner)
                {
                    string text = this.MagicAttributes.Hr("_op", true);
                    if (text == null)
                    {
                        text = "";
                    }
                    else
                    {
                        text += " ";
                    }
                    throw new mAU("rsb:call", "Operation " + text + "failed with the error: " + mUg.x(inner), this.Element);
                }
                // Runs whether or not an error was handled above.
                this.WriteFeedOutput();
                try
                {
                    // The follow-up child runs only when no error is pending: ChildLoop after at
                    // least one record, ResponseHandler when there were none.
                    if (this.PendingError == null)
                    {
                        if (this.ItemWritten && this.ChildLoop != null)
                        {
                            this.ChildLoop.Execute(context);
                        }
                        if (!this.ItemWritten && this.ResponseHandler != null)
                        {
                            this.ResponseHandler.Execute(context);
                        }
                    }
                }
                catch (XmlBuildException ex2)
                {
                    this.HandleError(context, ex2);
                }
                // Same feed condition as SaveFeed's early return, except that a pending error,
                // rather than FeedStored, blocks registration.
                if (!(this.FeedAttribute == null && (!this.IsPaged || this.SkipFeedPaging) || this.PendingError != null))
                {
                    this.RegisterFeed(context);
                }
                // With FeedName set, the cache key is published under that name and FeedStored is
                // set. OutputReference then goes through ProcessRecord as one more record,
                // reaching ProcessItem instead of SaveFeed.
                if (this.FeedName != null)
                {
                    this.MagicAttributes.Hs(this.FeedName, this.FeedCacheKey);
                    this.FeedStored = true;
                    this.ProcessRecord(context, this.OutputReference);
                }
            }
            finally
            {
                // Each undo step runs only if Initialize recorded the matching push, so a run that
                // failed part-way does not pop scopes it never opened.
                if (this.IsOpen)
                {
                    context.M();
                }
                if (this.HasInputScope)
                {
                    context.Al();
                }
                if (this.HasOutputScope)
                {
                    context.Aw();
                }
                if (this.OutputVariableName != null)
                {
                    context.D().R(this.OutputVariableName);
                }
                if (this.MetaVariableName != null)
                {
                    context.D().R(this.MetaVariableName);
                }
                if (this.NeedsCleanup)
                {
                    context.AA();
                }
                context.P.bfo = this.SavedAuthToken;
                if (this.SettingsPushed)
                {
                    context.c(this.CallSettings);
                }
                // Rebinds the out and meta names to the items context.l returned for them before
                // Initialize bound them to OutputReference and MetaDocument.
                if (this.OutParameter != null && this.OutVariable != null)
                {
                    string variableName = mwP.Gj(this.OutParameter.u(context));
                    context.D().l(variableName, this.OutVariable);
                }
                if (this.MetaParameter != null && this.MetaVariable != null)
                {
                    string variableName = mwP.Gj(this.MetaParameter.u(context));
                    context.D().l(variableName, this.MetaVariable);
                }
                // Rethrown last so that every cleanup step above has already run.
                if (this.PendingError != null)
                {
                    throw this.PendingError;
                }
            }
        }

        public void ProcessRecord(mOO context, mAN ctxData)
        {
            // The index and ItemWritten change before the paging test, so skipped records still
            // count toward later pages.
            this.RecordIndex++;
            this.ItemWritten = true;
            // With page 3 and size 10 only indexes 21 to 30 pass: 20 ≤ (3-1)*10 is skipped and 31
            // > 3*10 is skipped.
            if (this.IsPaged && (this.RecordIndex <= (this.PageCount - 1) * this.PageSizeLimit || this.RecordIndex > this.PageCount * this.PageSizeLimit))
            {
                return;
            }
            // A null record is counted but otherwise ignored.
            if (ctxData != null)
            {
                // Until the feed is stored, records go to SaveFeed instead of the children.
                if (this.FeedName != null && !this.FeedStored)
                {
                    this.SaveFeed(context);
                }
                else
                {
                    this.ProcessItem(context, ctxData);
                }
            }
        }

        protected internal void ProcessItem(mOO context, mAN ctxData)
        {
            this.MagicAttributes.Hs("_index", string.Concat(this.RecordIndex));
            try
            {
                // The first item of a run runs the Separator child, if any, and sees an empty
                // _separator. Later items see the separator text, "," by default, so three items
                // get "", ",", ",".
                string rhs = ",";
                if (this.SeparatorParameter != null)
                {
                    rhs = this.SeparatorParameter.u(context);
                }
                // These two pushes are undone by Al and Aw in the inner finally, the same pairing
                // Initialize and Execute use.
                context.nS(ctxData);
                context.nD(ctxData);
                if (!this.SeparatorWritten)
                {
                    if (this.Separator != null)
                    {
                        this.Separator.Execute(context);
                    }
                    rhs = "";
                }
                this.SeparatorWritten = true;
                this.MagicAttributes.HY("_separator", rhs);
                ObjectList children = this.Element.V();
                MapCursor cursor = children.k();
                while (cursor.vU())
                {
                    mUf childNode = (mUf)cursor.vr();
                    mPN child = (mPN)childNode.cbp;
                    if (child != null)
                    {
                        child.Execute(context);
                    }
                }
                if (this.SuppressResponse)
                {
                    context.nj(context.h());
                }
                if (this.Formatter != null && this.ResponseStream != null)
                {
                    this.WriteFormattedItem(ctxData);
                }
                // Each processed item is also offered to SaveFeed, which does nothing unless feed
                // saving applies.
                this.SaveFeed(context);
            }
            catch (mAl)
            {
            }
            catch (XmlBuildException ex)
            {
                this.HandleError(context, ex);
            }
            finally
            {
                // The nested finally makes the scope pops run even if FinallyScript throws.
                try
                {
                    if (this.FinallyScript != null)
                    {
                        this.FinallyScript.Execute(context);
                    }
                }
                finally
                {
                    ctxData.vK("*");
                    context.Al();
                    context.Aw();
                    // An error left by HandleError for this item is cleared and rethrown, so it
                    // leaves ProcessItem only after cleanup.
                    if (this.PendingError != null)
                    {
                        XmlBuildException ex2 = this.PendingError;
                        this.PendingError = null;
                        throw ex2;
                    }
                }
            }
        }

        protected internal void WriteFormattedItem(mAN ctxData)
        {
            if (this.Formatter == null || this.ResponseStream == null)
            {
                return;
            }
            try
            {
                // Formats the record wrapped through mAN.h and mOU with Formatter.vB, then writes
                // and handles errors like the other write paths.
                string text = this.Formatter.vB(new mOU(mAN.h(ctxData, false)));
                if (!mwP.G(text))
                {
                    this.ResponseStream.vr(mqB.R(text));
                }
            }
            catch (IOException inner)
            {
                throw new XmlBuildException("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + mUg.x(inner));
            }
        }

        protected internal void HandleError(mOO context, XmlBuildException ex)
        {
            // Handlers run in list order, and SetError resets each one before it executes; the
            // first that reports a match stops the loop.
            bool flag = false;
            try
            {
                for (int i = 0; i < this.CatchHandlers.W(); i++)
                {
                    CatchHandler handler = (CatchHandler)this.CatchHandlers.M(i);
                    handler.SetError(ex);
                    handler.Execute(context);
                    flag = handler.IsMatched();
                    if (flag)
                    {
                        break;
                    }
                }
            }
            catch (XmlBuildException e)
            {
                this.PendingError = e;
                flag = true;
            }
            // When no handler matched, the original error is kept for a later rethrow.
            if (!flag)
            {
                this.PendingError = ex;
            }
        }

        protected internal void Initialize(mOO context)
        {
            // Captured before anything changes it, so Execute's finally can restore the caller's
            // value.
            this.SavedAuthToken = context.P.bfo;
            context.y();
            context.nb(this.Depth);
            // Resetting these flags lets one instance run repeatedly, and lets the finally block
            // trust them.
            this.SeparatorWritten = false;
            this.ItemWritten = false;
            this.PendingError = null;
            this.RecordIndex = 0;
            this.HasOutputScope = false;
            this.HasInputScope = false;
            this.NeedsCleanup = false;
            this.IsOpen = false;
            this.SettingsPushed = false;
            this.FeedStored = false;
            this.IsPaged = false;
            this.PageSizeLimit = -1;
            this.PageCount = 1;
            string text = this.Operation.u(context);
            try
            {
                this.MagicAttributes.HY("_op", text);
                // Any XmlBuildException while loading is replaced by an mAU naming the operation
                // text.
                this.LoadedOperation = mwP.t(context, this.Element.cbq.ccp, text);
            }
            catch (XmlBuildException)
            {
                throw new mAU("rsb:call", "Unable to load the operation " + text + ".", this.Element);
            }
            // Setting FeedName alone is enough to enable feed caching, under the attribute "feed".
            if (this.FeedName != null && this.FeedAttribute == null)
            {
                this.FeedAttribute = "feed";
            }
            this.CallSettings.t = this.Operation.u(context);
            if (this.User != null)
            {
                this.CallSettings.bft = this.User.u(context);
            }
            if (this.Password != null)
            {
                this.CallSettings.k = this.Password.u(context);
            }
            if (this.AuthToken != null)
            {
                this.CallSettings.Q = this.AuthToken.u(context);
                // The token is also placed on context.P for this call; Execute's finally puts
                // SavedAuthToken back.
                context.P.bfo = this.CallSettings.Q;
            }
            if (this.HttpMethod != null)
            {
                this.CallSettings.B = this.HttpMethod.u(context);
            }
            if (this.AuthType != null)
            {
                string authType = this.AuthType.u(context);
                // The evaluated value is validated again because it may differ from the attribute
                // text; basic maps to 0 and digest to 1.
                if (TextSlice.a(authType, "basic"))
                {
                    this.CallSettings.u = 0;
                }
                else
                {
                    if (!TextSlice.a(authType, "digest"))
                    {
                        throw new mAU("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
                    }
                    this.CallSettings.u = 1;
                }
            }
            if (this.HttpHeaders != null)
            {
                this.CallSettings.o = this.HttpHeaders.u(context);
            }
            if (this.ProxyHost != null)
            {
                this.CallSettings.m = this.ProxyHost.u(context);
            }
            if (this.ProxyPort != null)
            {
                this.CallSettings.x = mwP.D(this.ProxyPort.u(context));
            }
            if (this.ProxyUser != null)
            {
                this.CallSettings.v = this.ProxyUser.u(context);
            }
            if (this.ProxyPassword != null)
            {
                this.CallSettings.f = this.ProxyPassword.u(context);
            }
            if (this.ProxyAuthType != null)
            {
                string proxyAuthType = this.ProxyAuthType.u(context);
                // Proxy auth uses the same mapping: basic to 0 and digest to 1.
                if (TextSlice.a(proxyAuthType, "basic"))
                {
                    this.CallSettings.J = 0;
                }
                else
                {
                    if (!TextSlice.a(proxyAuthType, "digest"))
                    {
                        throw new mAU("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.Element);
                    }
                    this.CallSettings.J = 1;
                }
            }
            if (this.ProxySslType != null)
            {
                string sslType = this.ProxySslType.u(context);
                // After lowering, the prefixes map auto→0, always→1, never→2 and tunnel→3; any
                // other value throws.
                sslType = sslType.ToLower();
                if (sslType.StartsWith("auto"))
                {
                    this.CallSettings.q = 0;
                }
                else if (sslType.StartsWith("always"))
                {
                    this.CallSettings.q = 1;
                }
                else if (sslType.StartsWith("never"))
                {
                    this.CallSettings.q = 2;
                }
                else if (sslType.StartsWith("tunnel"))
                {
                    this.CallSettings.q = 3;
                }
                else
                {
                    throw new mAU("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.Element);
                }
            }
            // SettingsPushed is set right after the push, so the finally hands CallSettings to
            // context.c only when this line was reached.
            context.S(this.CallSettings);
            this.SettingsPushed = true;
            if (this.PageParam != null)
            {
                string page = this.PageParam.u(context);
                // A page value accepted by mwP.GG turns paging on; a positive page number gets a
                // size of 10 unless pagesize gives a positive size.
                if (mwP.GG(page))
                {
                    this.PageCount = mwP.D(page);
                    if (this.PageCount > 0)
                    {
                        this.PageSizeLimit = 10;
                        if (this.PageSizeParam != null)
                        {
                            string pageSizeText = this.PageSizeParam.u(context);
                            int pageSize = mwP.D(pageSizeText);
                            if (pageSize > 0)
                            {
                                this.PageSizeLimit = pageSize;
                            }
                        }
                    }
                    this.IsPaged = true;
                }
            }
            // When pagesize is present this block sets both values again, overriding the block
            // above. Page defaults to 1 and size to 10, so pagesize "25" with no page selects
            // records 1 to 25.
            if (this.PageSizeParam != null)
            {
                string pageText = (this.PageParam != null) ? this.PageParam.u(context) : "1";
                if (mwP.GG(pageText))
                {
                    this.PageCount = mwP.D(pageText);
                }
                else
                {
                    this.PageCount = 1;
                }
                string pageSizeText = this.PageSizeParam.u(context);
                int pageSize = mwP.D(pageSizeText);
                if (pageSize > 0)
                {
                    this.PageSizeLimit = pageSize;
                }
                else
                {
                    this.PageSizeLimit = 10;
                }
                this.IsPaged = true;
            }
            if (this.FormatParameter != null)
            {
                this.Formatter = context.u(this.FormatParameter.u(context));
            }
            // IsOpen is set after this call so the finally calls context.M() only when context.f
            // succeeded.
            context.f(this);
            this.IsOpen = true;
            this.ResponseStream = context.c();
            this.OutputVariableName = context.t(this.OutName);
            this.OutputReference = context.l(this.OutputVariableName);
            if (this.IgnorePrefix != null)
            {
                // The ignore prefixes are split on commas and applied only when at least one
                // results.
                ObjectList prefixes = mwP.a(this.IgnorePrefix, ",");
                if (prefixes.W() > 0)
                {
                    this.OutputReference.f(prefixes);
                }
            }
            this.OutputReference.vv();
            this.OutputReference.vw(this.MagicAttributes);
            this.MetaVariableName = context.t(this.MetaName);
            this.MetaDocument = context.l(this.MetaVariableName);
            if (this.InParameter != null)
            {
                // The input list is lowered and split by mwP.a, then walked from last to first.
                // Every named item must exist, and all its attributes are copied into
                // InputReference.
                ObjectList itemNames = mwP.a(this.InParameter.u(context).ToLower(), null);
                this.InputReference = new mAN("rsb:call input_reference");
                for (int i = itemNames.W() - 1; i >= 0; i--)
                {
                    mAN item = context.W((string)itemNames.M(i));
                    if (item == null)
                    {
                        throw new mAU("rsb:call", "Item " + this.InParameter.u(context) + " used as an input item does not exist.", this.Element);
                    }
                    ObjectList attributeNames = item.HU("*", true);
                    for (int j = 0; j < attributeNames.W(); j++)
                    {
                        string attributeName = (string)attributeNames.M(j);
                        ObjectList values = item.He(attributeName, true);
                        this.InputReference.HY(attributeName, values);
                    }
                }
            }
            if (this.OutParameter != null)
            {
                // The out name is rebound to OutputReference for the whole call; OutVariable keeps
                // the previous item so the finally can restore it.
                string outName = mwP.Gj(this.OutParameter.u(context));
                this.OutVariable = context.l(outName);
                this.OutputReference.vw(this.OutVariable);
                context.D().l(outName, this.OutputReference);
            }
            if (this.MetaParameter != null)
            {
                string metaName = mwP.Gj(this.MetaParameter.u(context));
                this.MetaVariable = context.l(metaName);
                this.MetaDocument.vw(this.MetaVariable);
                context.D().l(metaName, this.MetaDocument);
            }
            if (this.FeedAttribute != null || this.IsPaged)
            {
                this.SavedFeedList = new ObjectList();
                // The key is FeedAttribute/op, plus the context query joined with "?" or "&". Op
                // "list?x=1" with query "a=b" gives "feed/list?x=1&a=b" before mwP.y and the
                // rsbcache prefix. When paging is on without a feed attribute, the null attribute
                // concatenates as empty, giving "/list".
                this.FeedCacheKey = this.FeedAttribute + "/" + this.Operation.u(context);
                string query = mwP.h(context.b());
                if (!query.Equals(""))
                {
                    int queryIndex = this.FeedCacheKey.IndexOf('?');
                    this.FeedCacheKey = this.FeedCacheKey + ((queryIndex == -1) ? "?" : "&") + query;
                }
                this.FeedCacheKey = "rsbcache://local/mem/" + mwP.y(this.FeedCacheKey);
            }
            // Each push sets the flag the finally block uses to undo it.
            if (this.InputReference != null)
            {
                context.nS(this.InputReference);
                this.HasInputScope = true;
            }
            if (this.OutputReference != null)
            {
                context.nD(this.OutputReference);
                this.HasOutputScope = true;
            }
            if (this.MetaDocument != null)
            {
                context.nu(this.MetaDocument);
                this.NeedsCleanup = true;
            }
            this.OutputReference.vw(context.b());
        }

        protected internal void BeginOperation(mOO context)
        {
        }

        protected internal void CopyReturnItems(mOO context)
        {
            mSq query = new mSq(mwP.R(this.Element.cbq.w), this.Operation.u(context));
            query.M = mSq.j;
            query.p = mSq.h;
            query.I = mwP.k(context, this.ReturnItem.u(context));
            query.bjc = true;
            query.k(context);
            // Copying starts at index 1, so the query result at index 0 is never copied. Each row
            // is loaded into OutputReference, passed to context.nc, and then vK("*") is applied to
            // it.
            for (int i = 1; i < query.t(); i++)
            {
                this.OutputReference.Hm(query.W(i), false);
                context.nc(this.OutputReference);
                this.OutputReference.vK("*");
            }
        }

        public void AddChild(mUf node)
        {
            // Recognised child kinds are attached to Element and stored; CatchHandlers accumulate,
            // while a later response, separator or loop child replaces the earlier one.
            if (node.cbp is CatchHandler)
            {
                this.Element.D(node);
                this.CatchHandlers.l(node.cbp);
                return;
            }
            if (node.cbp is mSP)
            {
                this.Element.D(node);
                this.ResponseHandler = (mSP)node.cbp;
                return;
            }
            if (node.cbp is mSc)
            {
                this.Element.D(node);
                this.Separator = (mSc)node.cbp;
                return;
            }
            if (node.cbp is mOD)
            {
                this.Element.D(node);
                this.ChildLoop = (mOD)node.cbp;
                return;
            }
            // Only one mSl child is accepted; a second throws. Nodes of any other type are neither
            // attached nor stored.
            if (node.cbp is mSl)
            {
                if (this.FinallyScript == null)
                {
                    this.FinallyScript = (mSl)node.cbp;
                    this.Element.D(node);
                    return;
                }
                throw new mAU("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.Element);
            }
        }

        protected internal void RegisterFeed(mOO context)
        {
            // Nothing is registered without a feed attribute, even when paging made Execute call
            // this.
            if (this.FeedAttribute != null)
            {
                // The attribute is parsed again to get its G part, which maps to the cache key in
                // the "_feeds" item. The saved list is stored in context.Q under that key.
                mwS feed = mwP.Gk(this.FeedAttribute);
                mAN feeds = context.l("_feeds");
                feeds.HL(feed.G, this.FeedCacheKey);
                context.Q.l(this.FeedCacheKey, this.SavedFeedList);
            }
        }
    }
}
