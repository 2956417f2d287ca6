using System;
using System.Diagnostics;
using System.Web;
using cmbh1u;

namespace almera
{
    class BYo : BYL, BYv, BHs
    //''' rsb:call activity class used for rsb:call within simple tag language (STL).
    {

        //''' The rsb:catch activities of this call.
        protected internal BEi F;

        //''' Attributes for rsb:call
        //''' The return expression
        protected internal Bas bel;
        //''' The page expression
        protected internal Bas p;
        //''' The pagesize expression
        protected internal Bas E;
        //''' Indicates whether activity has processed an item
        protected internal bool g;
        //''' The item holding the attributes of the input items
        protected internal BaL bep;
        //''' The input item expression
        protected internal Bas O;
        //''' The meta item
        protected internal BaL q;
        //''' The meta item expression
        protected internal Bas ber;
        //''' HTTP Method
        protected internal Bas bes;
        //''' HTTP Headers 
        protected internal Bas bey;
        //''' The script definition of this activity
        protected internal BCT bet;

        //''' The previous item under the meta item name.
        protected internal BaL beu;

        //''' The previous item under the output item name.
        protected internal BaL bev;

        protected internal BaL R;

        //''' The output item expression
        protected internal Bas b;

        public Bas bex;

        //''' The password expression.
        protected internal Bas bfb;

        //''' Indicates whether activity has registered itself with the context.
        protected internal bool Y;

        //''' Indicates whether the input reference item was pushed.
        protected internal bool D;

        //''' Indicates whether the meta item was pushed.
        protected internal bool v;

        //''' Indicates whether the output item was pushed.
        protected internal bool N;

        //''' username attribute.
        protected internal Bas m;
        //''' authtoken attribute
        protected internal Bas bff;
        //''' The prefixes to ignore
        private string ignorePrefix;
        //''' The name of the meta item 
        protected internal string T = null;
        //''' The name of the output item 
        protected internal string k = null;
        //''' Authorization Types
        protected internal Bas K = null;
        //''' Container for the rsb:finally tags.
        protected internal BaT X = null;
        //''' Indicates whether the current item is handed to the context after each iteration.
        private bool emitItem = false;
        public string I = null;
        //''' Indicates end of progress indication and writing of final result message.
        protected internal bool B = false;
        //''' Activity run when no item was processed.
        protected internal BYL u = null;
        //''' Indicates whether an item has been written to the operation.
        protected internal bool bem = false;
        //''' The name of the feed cache to use.
        protected internal string s = null;
        //''' Container for the rsb:separator tags.
        protected internal BaG ben = null;
        //''' The formatter used to format the output.
        protected internal BHY beo = null;
        //''' formatter type attribute.
        protected internal Bas C = null;
        protected internal bool H = false;
        //''' Activity execution counter.
        protected internal int V = 0;
        //''' Activity run when items were processed.
        protected internal Bdj d = null;
        //''' Container version. Indicates what context version was set when this script was compiled.
        protected internal int U = 1;
        //''' Single item which keeps the magic attributes of the call.
        protected internal BaL beq = new BaL("rsb:call magicattrs");
        //''' The name of item to keep list of meta data items.
        public string l = "_meta";
        public BYW bew = null;
        protected internal string A = null;
        //''' The name of the output item.
        public string bez = "_out";
        //''' Value of the page attribute. The page to return.
        protected internal int w = 1;
        //''' Value of the pagesize attribute. The page size.
        protected internal int G = -1;

        //''' Indicates whether paged data should be shown.
        protected internal bool bfa = false;
        //''' Saved exception throws which were delayed till meta data can be read.
        protected internal BYN bfc = null;
        //''' The writer of the formatted output.
        protected internal BYY bfd = null;
        //''' The saved items of the feed cache.
        protected internal BEi bfe = null;
        //''' The key of the feed cache.
        protected internal string y = null;
        //''' Save the calling request id in case we need to resume it after using it to call other methods
        private string savedRequestId = null;
        //''' The HTTP Settings structure.
        private BHH httpSettings = new BHH();
        //''' Indicates whether the HTTP settings were pushed.
        private bool settingsPushed = false;
        //''' Item separator attribute
        private Bas separator = null;
        //''' The name of the proxy host 
        private Bas proxyHost = null;
        //''' The name of the proxy port
        private Bas proxyPort = null;
        //''' proxy username attribute
        private Bas proxyUser = null;
        //''' proxy password attribute
        private Bas proxyPassword = null;
        //''' proxy authorization
        private Bas proxyAuthType = null;
        //''' The SSL settings for HTTP Proxy
        private Bas proxySslType = null;
        //''' constructor
        public BYo()
        {
        }

        //''' Construct the rsb:call activity.
        public BYo(BCT script)
        {
            //''' Indicate that no item has been processed.
            g = false;
            //''' set the activity definition from the specified script.
            bet = script;
            //''' Apply container version.
            U = bet.bza;
            F = new BEi();
            ber = new Bas("_meta", bet);

            BET attributes = script.S.Fx();
            while (attributes.FS())
            {
                BCk attribute = (BCk)attributes.FR();
                string name = attribute.t();
                //''' Retrieve the attribute value.
                string value = attribute.P();

                // Attributes with an empty value are skipped before the name is checked. An
                // unknown name with an empty value therefore raises no error.
                if (BWf.o(value)) continue;
                // Any name starting with "op" matches here, case-insensitively, before the other
                // checks run.
                if (name.ToLower().StartsWith("op"))
                {
                    //''' Build the op attribute expression.
                    bex = new Bas(value, bet);
                }
                else if (BvN.k(name, "in") || BvN.k(name, "input"))
                {
                    //''' Build the input item name expression to use.
                    O = new Bas(value, bet);
                }
                else if (BvN.k(name, "out") || BvN.k(name, "output"))
                {
                    //''' Build the output item name expression to use.
                    b = new Bas(value, bet);
                }
                else if (BvN.k(name, "meta"))
                {
                    //''' Build the meta item name expression to use.
                    ber = new Bas(value, bet);
                }
                else if (BvN.k(name, "return") || BvN.k(name, "diff"))
                {
                    //''' Build the output value of the rsb:call itemset expression.
                    bel = new Bas(value, bet);
                }
                else if (BvN.k(name, "format"))
                {
                    //''' Build the type of formatter to use.
                    C = new Bas(value, bet);
                }
                else if (BvN.k(name, "cache") || BvN.k(name, "save"))
                {
                    BWs cacheName = BWf.oy(value);
                    if (cacheName == null || cacheName.U || cacheName.w)
                    {
                        throw new BYr("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, bet);
                    }
                    else
                    {
                        //''' Build the name of the feed cache to use.
                        s = cacheName.B;
                    }
                }
                else if (BvN.k(name, "page"))
                {
                    //''' Build the page expression.
                    p = new Bas(value, bet);
                }
                else if (BvN.k(name, "ignoreprefix"))
                {
                    //''' Set the prefix to ignore.
                    ignorePrefix = value;
                }
                else if (BvN.k(name, "user"))
                {
                    //''' Set the username to use.
                    m = new Bas(value, bet);
                }
                else if (BvN.k(name, "authtoken"))
                {
                    //''' Set the auth token to use.
                    bff = new Bas(value, bet);
                }
                else if (BvN.k(name, "httpMethod"))
                {
                    bes = new Bas(value, bet);
                }
                else if (BvN.k(name, "password"))
                {
                    //''' Set the password to use.
                    bfb = new Bas(value, bet);
                }
                else if (name.StartsWith("sep"))
                {
                    //''' Set the write seperator expression.
                    separator = new Bas(value, bet);
                }
                else if (BvN.k(name, "http_headers"))
                {
                    //''' Set the http headers to be used in the HTTP request
                    bey = new Bas(value, bet);
                }
                else if (BvN.k(name, "authtype"))
                {
                    K = new Bas(value, bet);
                    //''' Check if the auth method is basic or digest.
                    if (!K.J() && !BvN.k(value, "basic") && !BvN.k(value, "digest"))
                    {
                        throw new BYr("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bet);
                    }
                }
                else if (BvN.k(name, "pagesize"))
                {
                    E = new Bas(value, bet);
                }
                else if (BvN.k(name, "item"))
                {
                    //''' check if both in and out attributes are not specified.
                    if (O != null || b != null)
                    {
                        throw new BYr("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", bet);
                    }
                    //''' Build the item name expression to use for input.
                    O = new Bas(value, bet);
                    //''' Build the item name expression to use for output.
                    b = new Bas(value, bet);
                }
                else if (BvN.k(name, "proxyHost"))
                {
                    proxyHost = new Bas(value, bet);
                }
                else if (BvN.k(name, "proxyPort"))
                {
                    this.proxyPort = new Bas(value, bet);
                }
                else if (BvN.k(name, "proxyuser"))
                {
                    proxyUser = new Bas(value, bet);
                }
                else if (BvN.k(name, "proxyPassword"))
                {
                    proxyPassword = new Bas(value, bet);
                }
                else if (BvN.k(name, "proxyAuthType"))
                {
                    proxyAuthType = new Bas(value, bet);
                    //''' Check if the auth method is basic or digest.
                    if (!proxyAuthType.J() && !BvN.k(value, "basic") && !BvN.k(value, "digest"))
                    {
                        throw new BYr("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bet);
                    }
                }
                else if (BvN.k(name, "proxySSLType"))
                {
                    this.proxySslType = new Bas(value, bet);
                    //''' Convert to lower case.
                    value = value.ToLower();
                    // Only prefixes are checked, so "automatic" and "autoX" are both accepted. r
                    // maps them with the same prefix test.
                    if (!proxySslType.J() && !value.StartsWith("auto") && !value.StartsWith("always") && !value.StartsWith("never") && !value.StartsWith("tunnel"))
                    {
                        throw new BYr("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bet);
                    }
                }
                else
                {
                    throw new BYr("rsb:call", "Unknown keyword parameter " + name + ".", bet);
                }
            }
            //''' check if the op parameter was specified.
            if (bew == null && bex == null)
            {
                throw new BYr("rsb:call", "The parameter op must be specified.", bet);
            }

            //''' Checks to ensure http method and other activities.
            if (bes != null && O == null)
            {
                throw new BYr("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", bet);
            }

            //''' check if the http auth parameters are consistent.
            if ((m != null || bfb != null || K != null) && (m == null || bfb == null || K == null))
            {
                throw new BYr("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", bet);
            }

            //''' check if the proxy auth parameters are consistent.
            if ((proxyUser != null || proxyPassword != null || proxyAuthType != null) && (proxyUser == null || proxyPassword == null || proxyAuthType == null))
            {
                throw new BYr("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", bet);
            }
        }

        //''' Save the current item in the feed cache.
        protected internal void J(BdX context)
        {
            BaL savedItem;
            // Saving happens for a named cache, or for paging when H is false, and never after B
            // marks the final result. bfe must already exist, which r guarantees because it
            // creates bfe whenever s is set or bfa is true.
            if ((s != null || (bfa && !H)) && !B)
            {
                //''' Save the meta item as the first entry.
                if (bfe.FR() == 0)
                {
                    savedItem = new BaL("rsb:call saved feed - meta");
                    savedItem.HM(context.c(), false);
                    bfe.W(0, savedItem);
                }
                //''' Save the current item.
                try
                {
                	savedItem = new BaL("rsb:call saved_feed");
                    savedItem.HM(context.G(), false);
                    bfe.Add(savedItem);
                }
                catch (Exception)
                {
                }
            }
        }



        //''' define the setter method
        public void o(bool value)
        {
            emitItem = value;
        }

        //''' Writes the formatter's header output.
        protected internal void W(BdX context)
        {
            if (beo != null && bfd != null)
            {
                //''' set the operation on the meta item.
                BaL contextItem = context.c();
                contextItem.HU("operation", beq.HK("_op", true));
                try
                {
                    try
                    {
                        string output = beo.eU(new Bdr(context.c()), null);
                        if (!BWf.o(output))
                        {
                            bfd.FR(BCf.G(output));
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        throw new BYN("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + BCs.i(ex));
                    }
                }
                finally
                {
                    //''' unset the operation on the meta item.
                    contextItem.HU("operation", (BEi)null);
                }
            }
        }
        //''' Writes the formatter's trailing output.
        protected internal void i()
        {
            if (beo != null && bfd != null)
            {
                try
                {
                    string output = beo.IS();
                    if (!BWf.o(output))
                    {
                        bfd.FR(BCf.G(output));
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new BYN("rsb:call", "Unable to write feed formatter output to template stream.");
                }
            }
        }


        //''' Runs the rsb:call activity.
        public virtual void Fd(BdX context)
        {
            BYN error;
            string operation, itemName;

            // The finally block undoes every context push, registration and item replacement made
            // in r, guarded by the flags r sets. This keeps the context balanced even when r fails
            // partway through.
            try
            {
                //''' Initialize the call.
                r(context);

                //''' Write the formatter's header output.
                W(context);

                //''' Invoke the operation.
                try
                {
                    if (bel != null)
                    {
                        h(context);
                    }
                    else
                    {
                        if (bfa)
                        {
                            t(context);
                        }
                        if (!H)
                        {
                            bew.HH(context, false);
                        }
                    }
                }
                catch (BYk)
                {
                    //''' flow control was over. Do nothing.
                }
                catch (BYN ex)
                {
                    error = ex;
                    // A caught BYN is passed to the rsb:catch handlers. Any error still unhandled
                    // is stored in bfc and rethrown from the finally block after cleanup.
                    if (!((object)error is BYk))
                    {
                        L(context, error);
                    }
                }
                catch (System.Exception ex)
                {
                    //''' return a meaningful RSB log message.
                    operation = beq.HK("_op", true);
                    if (operation == null)
                    {
                        operation = "";
                    }
                    else
                    {
                        operation = operation + " ";
                    }
                    throw new BYr("rsb:call", "Operation " + operation + "failed with the error: " + BCs.i(ex), bet);
                }
                //''' Write the formatter's trailing output.
                i();

                //''' Run the activities that depend on whether items were processed.
                try
                {
                    // The activities that depend on processed items run only when no error is
                    // pending.
                    if (bfc == null)
                    {
                        if (g && d != null)
                        {
                            d.Fd(context);
                        }
                        if (!g && u != null)
                        {
                            u.Fd(context);
                        }
                    }
                }
                catch (BYN ex)
                {
                    error = ex;
                    L(context, error);
                }

                if ((s != null || (bfa && !H)) && bfc == null)
                {
                    //''' Store the saved items in the feed cache.
                    f(context);
                }

                // The final step of a cached result replays the output item once, with B set, so
                // it passes through the normal per-item path.
                if (I != null)
                {
                    //''' Set the cache key in the magic attributes.
                    beq.HS(I, y);
                    //''' Indicate the end of progress indication and writing of final result message.
                    this.B = true;
                    ej(context, this.R);
                }
            }
            finally
            {
                //''' Reset the request back to what it should be.
                if (Y)
                {
                    context.s();
                }

                if (D)
                {
                    context.z();
                }

                if (this.N)
                {
                    context.yy();
                }

                if (k != null)
                {
                    context.J().u(k);
                }

                if (this.T != null)
                {
                    context.J().u(this.T);
                }

                if (this.v)
                {
                    context.yk();
                }

                // This runs unconditionally. savedRequestId was captured in r before the auth
                // token replaced the request id.
                context.W.bdd = savedRequestId;  // restore the original request id
                //''' Restore the HTTP settings.
                if (this.settingsPushed)
                {
                    context.v(this.httpSettings);
                }
                if (b != null && bev != null)
                {
                    //''' restore the previous item under the output item name.
                    itemName = BWf.oG(b.A(context));
                    context.J().r(itemName, bev);
                }
                //''' restore the previous item under the meta item name.
                if (ber != null && beu != null)
                {
                    itemName = BWf.oG(ber.A(context));
                    context.J().r(itemName, beu);
                }
                // The delayed error is thrown last, after the context has been fully restored.
                if (bfc != null)
                {
                    throw bfc;
                }
            }
        }



        //''' Handles an item returned by the operation.
        public void ej(BdX context, BaL item)
        {
            //''' indicate we are starting another activity
            V += 1;
            // g is set before the page and null checks, so the "items processed" branch runs in Fd
            // even if every item was skipped or null.
            g = true;
            //''' Skip items outside the requested page.
            if (bfa && (V <= (w - 1) * G || V > w * G))
            {
                return;
            }
            //''' if there is no item then there is nothing to do.
            if (item == null)
            {
                return;
            }

            if (I != null && !B)
            {
                J(context);
            }
            else
            {
                f(context, item);
            }
        }

        //''' Runs the child activities for the specified item.
        protected internal void f(BdX context, BaL item)
        {
            //''' set the item index
            beq.HS("_index", "" + V);

            try
            {
                string separatorText = ",";

                if (separator != null)
                {
                    separatorText = separator.A(context);
                }

                //''' Push the current item.
                context.vt(item);

                context.vO(item);

                // The rsb:separator activity runs only before the first item. The first item gets
                // an empty separator, and later items get "," or the evaluated sep attribute.
                if (!bem)
                {
                    if (ben != null)
                    {
                        ben.Fd(context);
                    }
                    separatorText = "";
                }
                bem = true;

                //''' set the item seperator
                beq.HU("_separator", separatorText);

                //''' run the child activities
                BET activities = bet.A().Fx();
                while (activities.FS())
                {
                	BCT child = (BCT)activities.FR();
                    BYL activity = (BYL)child.bzd;
                    if (activity != null)
                    {
                        activity.Fd(context);
                    }
                }

                // When emitItem is set, the current item is handed back to the context after the
                // children have run.
                if (emitItem)
                {
                    context.vU(context.G());
                }

                //''' Write the formatted item.
                if (beo != null && bfd != null)
                {
                    c(item);
                }

                //''' Save the item in the feed cache.
                J(context);
            }

            catch (BYT)
            {
                //''' flow control was over. Do nothing.
            }
            //''' Save the error. It will be thrown once magic attribs are updated.
            catch (BYN ex)
            {
                this.L(context, ex);
            }
            //''' run the finally activities
            finally
            {
                try
                {
                    if (X != null)
                    {
                        X.Fd(context);
                    }
                }
                finally
                {
                    //''' Clean up the context
                    item.Nw("*");

                    context.z();

                    context.yy();

                    //''' Restore the exception that ocurred while running the finally, or one from
                    //''' the try part of the activity container
                    if (bfc != null)
                    {
                        BYN pending = bfc;
                        bfc = null;
                        throw pending;
                    }
                }
            }
        }

        protected internal void c(BaL item)
        {
            if (beo != null && bfd != null)
            {
                try
                {
                    //''' Evalaute the results of the script to be written as the output of operation
                    string output = beo.Fa(new Bdr(BaL.m(item, false)));
                    if (!BWf.o(output))
                    {
                        bfd.FR(BCf.G(output));
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new BYN("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + BCs.i(ex));
                }
            }
        }

        //''' Passes the error to the rsb:catch handlers or delays it.
        protected internal void L(BdX context, BYN error)
        {
            bool handled = false;
            try
            {
                int index;
                // Handlers are tried in registration order, and the first one that reports the
                // error as caught stops the search.
                for (index = 0; index < this.F.FR(); index++)
                {
                    //''' Ask the exception handlers first, if it handles the exception, then it may continue processing after
                    //''' this operation container.
                    BYC handler = (BYC)F.k(index);
                    handler.u(error);
                    handler.Fd(context);
                    if ((handled = handler.b()))
                    {
                        break;
                    }
                }
            }
            catch (BYN ex)
            {
                //''' Delay the exception raised by the handler.
                bfc = ex;
                handled = true;
            }
            if (!handled)
            {
                //''' Delay processing of the exception
                bfc = error;
            }
        }


        //''' Initializes the call.
        protected internal void r(BdX context)
        {
            //''' remember which request was active in case we switch it to access another feed below
            savedRequestId = context.W.bdd;

            // This resets all per-run state, so the same activity instance can run again with a
            // clean slate.
            context.f();

            context.vx(U);
            bem = false;
            g = false;
            bfc = null;
            V = 0;
            this.N = false;
            D = false;
            this.v = false;
            Y = false;
            B = false;
            bfa = false;
            G = -1;
            w = 1;
            this.settingsPushed = false;
            //''' Lookup the operation to use by resolving the op attribute as an expression
            string operation = bex.A(context);
            try
            {
                beq.HU("_op", operation);
                bew = BWf.W(context, bet.P.cah, operation);
            }
            catch (BYN)
            {
                throw new BYr("rsb:call", "Unable to load the operation " + operation + ".", bet);
            }

            if (I != null && s == null)
            {
                //' Enforce result caching if provided.
                s = "feed";
            }

            //''' Store the operation in the HTTP settings.
            this.httpSettings.V = bex.A(context);

            //''' set username attribute if specified.
            if (m != null)
            {
                this.httpSettings.y = m.A(context);
            }

            //''' set password attribute if specified.
            if (bfb != null)
            {
                this.httpSettings.d = bfb.A(context);
            }


            //''' set authtoken to use for authentication if specified
            if (bff != null)
            {
                this.httpSettings.U = bff.A(context);
                //''' Use the auth token as the request id.
                context.W.bdd = this.httpSettings.U;
            }

            //''' set the HTTP method if specified.
            if (bes != null)
            {
                this.httpSettings.G = bes.A(context);
            }

            //''' check if authentication attribute is supplied.
            if (K != null)
            {
                string authType = K.A(context);
                if (BvN.k(authType, "basic"))
                {
                    //''' Set the auth type to basic.
                    this.httpSettings.O = 0;
                }
                else if (BvN.k(authType, "digest"))
                {
                    //''' Set the auth type to digest.
                    this.httpSettings.O = 1;
                }
                else
                {
                    throw new BYr("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bet);
                }
            }

            //''' set httpheaders attribute if specified.
            if (bey != null)
            {
                //''' set HTTP headers to use in the request.
                this.httpSettings.H = bey.A(context);
            }

            if (proxyHost != null)
            {
                this.httpSettings.N = proxyHost.A(context);
            }

            if (this.proxyPort != null)
            {
                // The port text is converted with BWf.z, as is done for numeric page values
                // elsewhere.
                this.httpSettings.u = BWf.z(this.proxyPort.A(context));
            }

            //''' set proxy username attribute if specified.
            if (proxyUser != null)
            {
                this.httpSettings.t = proxyUser.A(context);
            }

            //''' set proxy password attribute if specified.
            if (proxyPassword != null)
            {
                this.httpSettings.C = proxyPassword.A(context);
            }

            //''' check if proxy authentication attribute is supplied.
            if (proxyAuthType != null)
            {
                string authType = proxyAuthType.A(context);
                if (BvN.k(authType, "basic"))
                {
                    //''' Set the auth type to basic.
                    this.httpSettings.bdj = 0;
                }
                else if (BvN.k(authType, "digest"))
                {
                    //''' Set the auth type to digest.
                    this.httpSettings.bdj = 1;
                }
                else
                {
                    throw new BYr("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", bet);
                }
            }

            //''' check if proxy SSL attribute is supplied.
            if (this.proxySslType != null)
            {
                string sslType = this.proxySslType.A(context);
                //''' Convert to lower case.
                sslType = sslType.ToLower();
                if (sslType.StartsWith("auto"))
                {
                    //''' Set the SSL tunneling type to automatic.
                    this.httpSettings.p = 0;
                }
                else if (sslType.StartsWith("always"))
                {
                    //''' Set the SSL tunneling type to always.
                    this.httpSettings.p = 1;
                }
                else if (sslType.StartsWith("never"))
                {
                    //''' Set the SSL tunneling type to never.
                    this.httpSettings.p = 2;
                }
                else if (sslType.StartsWith("tunnel"))
                {
                    //''' Set the SSL tunneling type to tunnel.
                    this.httpSettings.p = 3;
                }
                else
                {
                    throw new BYr("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", bet);
                }
            }

            //''' apply HTTP settings.
            context.c(this.httpSettings);
            this.settingsPushed = true;

            //''' Enable paging if a page is given.
            if (p != null)
            {
                string page = p.A(context);

                //''' Get the page number.
                if (BWf.oA(page))
                {
                    w = BWf.z(page);
                    if (w > 0)
                    {
                        //''' Default page size
                        G = 10;
                        //''' Retrieve the number of records per page to return
                        if (E != null)
                        {
                            string pageSize = E.A(context);
                            int size = BWf.z(pageSize);
                            if (size > 0)
                            {
                                G = size;
                            }
                        }
                    }
                    //''' Indicate that we need paging.
                    bfa = true;
                }
            }

            // Setting pagesize alone enables paging starting at page 1. This block runs after the
            // page block and recomputes w and G, so when both are given these values win.
            if (E != null)
            {
                //''' default is to start from the first page and emit 10 records
                string page = p != null ? p.A(context) : "1";

                if (BWf.oA(page))
                {
                    w = BWf.z(page);
                }
                else
                {
                    w = 1;
                }

                string pageSize = E.A(context);
                int size = BWf.z(pageSize);
                if (size > 0)
                {
                    G = size;
                }
                else
                {
                    G = 10;
                }

                //''' Indicate that we need paging.
                bfa = true;
            }

            //''' create the formatter to use.
            if (C != null)
            {
                beo = context.t(C.A(context));
            }

            context.vR(this);
            Y = true;

            //''' get the output writer.
            bfd = context.P();

            k = context.vy(bez);
            R = context.q(k);
            // ignorePrefix is a comma-separated list, and it is applied only when it yields at
            // least one entry.
            if (ignorePrefix != null)
            {
                BEi prefixes = BWf.eV(ignorePrefix, ",");
                if (prefixes.FR() > 0)
                {
                    R.u(prefixes);
                }
            }

            //''' Add the magic args from call into the template call context.
            R.FQ();
            R.FZ(beq);

            //''' Create the meta item.
            this.T = context.vy(l);
            q = context.q(this.T);

            //''' collect the attributes of the input items if specified
            if (O != null)
            {
                //''' split the input expression into item names.
                BEi inputNames = BWf.eV(O.A(context).ToLower(), null);

                bep = new BaL("rsb:call input_reference");
                BaL inputItem;

                // Input items are merged in reverse order, so an attribute in an earlier-named
                // item overwrites the same attribute from a later one.
                for (int index = inputNames.FR()-1; index >= 0; index--)
                {
                    //''' Retrieve the input item.
                    inputItem = context.z((string)inputNames.k(index));
                    if (inputItem == null)
                    {
                        throw new BYr("rsb:call", "Item " + O.A(context) + " used as an input item does not exist.", bet);
                    }
                    BEi attributeNames = inputItem.Hg("*", true);
                    for (int attributeIndex = 0; attributeIndex < attributeNames.FR(); attributeIndex++)
                    {
                        string attributeName = (string)attributeNames.k(attributeIndex);
                        BEi attributeValues = inputItem.HB(attributeName, true);
                        bep.HU(attributeName, attributeValues);
                    }
                }
            }

            //''' point the output item name to the output item.
            if (b != null)
            {
                string itemName = BWf.oG(b.A(context));
                bev = context.q(itemName);
                R.FZ(bev);
                context.J().r(itemName, R);
            }

            if (ber != null)
            {
                string itemName = BWf.oG(ber.A(context));
                beu = context.q(itemName);
                q.FZ(beu);
                context.J().r(itemName, q);
            }

            //''' Build the feed cache key.
            if ((s != null) || bfa)
            {
                this.bfe = new BEi();
                this.y = s + "/" + this.bex.A(context);
                string query = BWf.L(context.t());
                if (!query.Equals(""))
                {
                    // The '?' test looks at the key built so far, so an op that already contains
                    // '?' gets the query joined with '&'.
                    int queryIndex = y.IndexOf('?');
                    this.y = this.y + (queryIndex == -1 ? "?" : "&") + query;
                }
                this.y = "rsbcache://local/mem/" + BWf.oo(this.y);
            }

            //''' If an #input_reference item is created, then make it available to all rsb templates in this engine.
            if (this.bep != null)
            {
                context.vt(this.bep);
                D = true;
            }

            //''' If an output item is created, make it available to all rsb templates used in the RSB engine.
            if (this.R != null)
            {
                context.vO(R);
                this.N = true;
            }

            //''' If a meta data item is created, make it also available to all rsb templates used in the RSB engine.
            if (this.q != null)
            {
                context.vI(q);
                this.v = true;
            }

            R.FZ(context.t());
        }

        protected internal void t(BdX context)
        {
        }

        //''' Calls the operation and pushes each returned item.
        protected internal void h(BdX context)
        {
            BaN call = new BaN(BWf.m(bet.P.cag), bex.A(context));

            call.B = BaN.w;

            call.O = BaN.bgg;

            call.bgj = BWf.eU(context, bel.A(context));
            call.bgm = true;
            call.X(context);
            //''' push the returned items
            for (int index = 1; index < call.W(); index++)
            {
                R.HM(call.n(index), false);
                context.vK(R);
                R.Nw("*");
            }
        }

        //''' Registers a child activity of rsb:call.
        public void FS(BCT child)
        {
            if (child.bzd is BYC)
            {
                bet.q(child);
                F.q(child.bzd);
            }
            else if (child.bzd is Baf)
            {
                bet.q(child);
                u = (Baf)child.bzd;
            }
            else if (child.bzd is BaG)
            {
                bet.q(child);
                ben = (BaG)child.bzd;
            }
            else if (child.bzd is Bdj)
            {
                bet.q(child);
                d = (Bdj)child.bzd;
            }
            else if (child.bzd is BaT)
            {
                if (this.X == null)
                {
                    this.X = (BaT)child.bzd;
                }
                else
                {
                    throw new BYr("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", bet);
                }
                bet.q(child);
            }
        }

        //''' Stores the saved items in the feed cache.
        protected internal void f(BdX context)
        {
            // The cache is stored only for a named cache. Paging alone collects items but does not
            // register them under _feeds.
            if (s != null)
            {
                BWs cacheName = BWf.oy(s);

                BaL feeds = context.q("_feeds");

                //''' register the cache key under the feed name.
                feeds.HR(cacheName.q, this.y);

                //''' store the saved items under the cache key.
                context.w.r(this.y, this.bfe);
            }
        }

    }

}
