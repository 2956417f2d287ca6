/*
 * Executes the operation named by a call element's op attribute and feeds each result item through
 * the element's child handlers. The constructor parses and checks the attributes into patterns. Ih
 * runs K to reset per-run state and push the input, output and meta items, then runs the
 * operation, or v when a return pattern is set, or replays a cached list through s when paging is
 * on, and unwinds everything in its finally block. Each result that reaches cp goes through the
 * page window and is rendered by x. C routes errors to catch handlers and leaves an unhandled one
 * pending in i to be rethrown after cleanup, while T and W collect rendered items into a list kept
 * under a cache key.
 */
using System;

namespace obritec
{
    internal class gFY : gFI, gFQ, gOS
    {

        /// <summary>
        /// Catch handlers added by IX in document order; C tries them in this order.
        /// </summary>
        protected internal gIg m;
        protected internal gPS p;
        protected internal gPS w;
        protected internal gPS E;
        /// <summary>
        /// Raised by cp as soon as any item arrives, even one outside the page window; after the
        /// operation it decides whether bmn or P runs.
        /// </summary>
        protected internal bool B;
        protected internal string bmf = null;
        protected internal gPI bmm;
        protected internal gPS b;
        protected internal gPI n;
        protected internal gPS bmq;
        protected internal gPS bmr;
        protected internal string d = null;
        protected internal gPS H = null;
        protected internal gWT V;
        protected internal gPI O;
        protected internal gPI bms;
        protected internal gmP u = null;
        protected internal gPI bmt;
        protected internal gPS c;
        public gPS bmv;
        protected internal gPS M;
        /// <summary>
        /// When set through l(bool), x pushes the context's N() item after the children have run.
        /// </summary>
        private bool pushCurrentItem = false;
        protected internal gPS bmz;
        protected internal bool bna;
        protected internal bool J;
        protected internal bool G;
        protected internal bool bnb;
        public string bmh = null;
        protected internal gPS D;
        protected internal gPS bne;
        protected internal bool a = false;
        protected internal gFI P = null;
        protected internal bool F = false;
        private string ignorePrefix;
        protected internal string bmi = null;
        protected internal gmm bmj = null;
        protected internal gOr A = null;
        protected internal gPS bmk = null;
        protected internal bool bml = false;
        /// <summary>
        /// Count of items passed to cp in the current run. It is incremented before the page check
        /// and written to g as _index.
        /// </summary>
        protected internal int Y = 0;
        protected internal gTT bmn = null;
        protected internal int bmo = 1;
        /// <summary>
        /// Carries _op, _index, _separator and, in collect mode, the cache key under bmh; K
        /// attaches it to the output item.
        /// </summary>
        protected internal gPI g = new gPI("rsb:call magicattrs");
        public string bmp = "_meta";
        public gFd bmu = null;
        protected internal string k = null;
        public string bmw = "_out";
        /// <summary>
        /// Page number and page size used by cp. A size of -1 together with y false means paging is
        /// off.
        /// </summary>
        protected internal int bmx = 1;
        protected internal int bmy = -1;
        protected internal bool y = false;
        /// <summary>
        /// Error left pending by C. x and Ih rethrow it only after their cleanup has run.
        /// </summary>
        protected internal gPn i = null;
        protected internal gFr U = null;
        protected internal gIg bnc = null;
        protected internal string bnd = null;
        /// <summary>
        /// Auth token captured at the start of K and written back in Ih's finally, so a per-call
        /// authtoken never outlives the call.
        /// </summary>
        private string savedAuthToken = null;
        private gOW httpSettings = new gOW();
        private bool hasHttpSettings = false;
        private gPS separator = null;
        private gPS proxyHost = null;
        private gPS proxyPort = null;
        private gPS proxyUser = null;
        private gPS proxyPassword = null;
        private gPS proxyAuthType = null;
        private gPS proxySslType = null;

        public gFY()
        {
        }

        public gFY(gWT element)
        {

            B = false;

            //Initialize all the local data required
            this.V = element;
            bmo = this.V.o;

            //Read all the call attributes
            this.m = new gIg();

            // The meta item name defaults to _meta; a meta attribute replaces it.
            bmq = new gPS("_meta", this.V);
            gIP attrs = element.t.C();
            while (attrs.qp())
            {
                gWm attr = (gWm)attrs.qg();
                string name = attr.J();
                string value = attr.v();
                // Attributes whose value makes gnL.H return true are skipped before any name
                // matching, so even an unknown name raises no error in that case.
                if (gnL.H(value)) continue;

                // Any name starting with "op", in any letter case, selects the operation; this
                // test comes before all the exact-name matches.
                if (name.ToLower().StartsWith("op"))
                {
                    bmv = new gPS(value, this.V);
                }
                else if (gAF.P(name, "in") || gAF.P(name, "input"))
                {
                    b = new gPS(value, this.V);
                }
                else if (gAF.P(name, "out") || gAF.P(name, "output"))
                {
                    c = new gPS(value, this.V);
                }
                else if (gAF.P(name, "meta"))
                {
                    bmq = new gPS(value, this.V);
                }
                else if (gAF.P(name, "return") || gAF.P(name, "diff"))
                {
                    p = new gPS(value, this.V);
                }
                else if (gAF.P(name, "format"))
                {
                    bmk = new gPS(value, this.V);
                }
                else if (gAF.P(name, "cache") || gAF.P(name, "save"))
                {
                    gnS feed = gnL.pv(value);
                    // Only the validated feed name is kept in bmi; a truthy bmi later turns on
                    // collection by T and storage by W.
                    if (feed == null || feed.q || feed.i)
                    {
                        throw new gPO("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :" + value, this.V);
                    }
                    bmi = feed.S;
                }
                else if (gAF.P(name, "page"))
                {
                    w = new gPS(value, this.V);
                }
                else if (gAF.P(name, "ignoreprefix"))
                {
                    ignorePrefix = value;
                }
                else if (gAF.P(name, "user"))
                {
                    D = new gPS(value, this.V);
                }
                else if (gAF.P(name, "authtoken"))
                {
                    bne = new gPS(value, this.V);
                }
                else if (gAF.P(name, "httpMethod"))
                {   //i.e for requests using GET or PUT 
                    bmr = new gPS(value, this.V);
                }
                else if (gAF.P(name, "password"))
                {
                    bmz = new gPS(value, this.V);
                }
                else if (name.StartsWith("sep"))
                {
                    separator = new gPS(value, this.V);
                }
                else if (gAF.P(name, "http_headers"))
                {
                    M = new gPS(value, this.V);
                }
                else if (gAF.P(name, "authtype"))
                {
                    this.H = new gPS(value, this.V);
                    // A literal scheme is checked here only when this.H.A() is false. In every
                    // case K checks the evaluated value again on each run.
                    if (!this.H.A() && !(gAF.P(value, "basic") || gAF.P(value, "digest")))
                    {
                        throw new gPO("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.V);
                    }
                }
                else if (gAF.P(name, "pagesize"))
                {
                    E = new gPS(value, this.V);
                }
                else if (gAF.P(name, "item"))
                {
                    //Item feed parameter
                    if (b != null || c != null)
                    {
                        throw new gPO("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", this.V);
                    }
                    b = new gPS(value, this.V);
                    c = new gPS(value, this.V);
                }
                else if (gAF.P(name, "proxyHost"))
                {
                    proxyHost = new gPS(value, this.V);
                }
                else if (gAF.P(name, "proxyPort"))
                {
                    proxyPort = new gPS(value, this.V);
                }
                else if (gAF.P(name, "proxyuser"))
                {
                    proxyUser = new gPS(value, this.V);
                }
                else if (gAF.P(name, "proxyPassword"))
                {
                    proxyPassword = new gPS(value, this.V);
                }
                else if (gAF.P(name, "proxyAuthType"))
                {
                    proxyAuthType = new gPS(value, this.V);
                    if (!proxyAuthType.A() && !(gAF.P(value, "basic") || gAF.P(value, "digest")))
                    {
                        throw new gPO("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.V);
                    }
                }
                else if (gAF.P(name, "proxySSLType"))
                {
                    proxySslType = new gPS(value, this.V);
                    value = value.ToLower();
                    if (!proxySslType.A() && !(value.StartsWith("auto") || value.StartsWith("always")
                        || value.StartsWith("never") || value.StartsWith("tunnel")))
                    {
                        throw new gPO("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.V);
                    }
                }
                else
                {
                    //unknown parameter 
                    throw new gPO("rsb:call", "Unknown keyword parameter " + name + ".", this.V);
                }
            }

            // No path in this constructor sets bmu, so this check requires the op attribute.
            if (bmu == null && bmv == null)
            {
                throw new gPO("rsb:call", "The parameter op must be specified.", this.V);
            }

            //Check if auth & password are both specified and additional parameters are
            //also valid....
            if (bmr != null && b == null)
            {
                throw new gPO("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", this.V);
            }

            // user, password and authtype must appear together or not at all; for example, user
            // and password without authtype throws.
            if ((D == null && bmz == null && this.H == null) == false && (D != null && bmz != null && this.H != null) == false)
            {
                throw new gPO("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", this.V);
            }

            // The three proxy credentials follow the same all-or-nothing rule as the HTTP ones.
            if ((proxyUser == null && proxyPassword == null && proxyAuthType == null) == false && (proxyUser != null && proxyPassword != null && proxyAuthType != null) == false)
            {
                throw new gPO("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", this.V);
            }
        }


        /// <summary>
        /// Appends a snapshot of the current item to bnc when a cache name is set, or when paging
        /// is on and nothing was replayed, unless a is raised. The first snapshot is preceded by a
        /// meta snapshot at index 0, which s depends on when it replays. If copying the row throws,
        /// the exception is caught and that row is left out of the list.
        /// </summary>
        protected internal void T(gmX context)
        {
            if ((bmi != null || (y && !bml)) && !a)
            {
                if (bnc.U() == 0)
                {
                    gPI item = new gPI("rsb:call saved feed - meta");
                    item.uD(context.K(), false);
                    bnc.d(0, item);
                }
                try
                {
                    gPI item = new gPI("rsb:call saved_feed");
                    item.uD(context.N(), false);
                    bnc.Add(item);
                }
                catch (Exception)
                {
                }
            }
        }


        public void l(bool e)
        {
            pushCurrentItem = e;
        }

        /// <summary>
        /// Before the operation runs, formats the meta item with A.cf while "operation" is
        /// temporarily set to the resolved op name, and writes any non-empty result to U. The
        /// finally removes "operation" again even when the write fails. An IOException is rethrown
        /// as gPn.
        /// </summary>
        protected internal void N(gmX context)
        {
            if (A != null && U != null)
            {
                gPI meta = context.K();
                meta.uf("operation", g.un("_op", true));

                try
                {
                    try
                    {
                        string formatted = A.cf(new gTO(context.K()), null);
                        if (!gnL.H(formatted))
                        {
                            U.Iw(gdS.FR(formatted));
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        throw new gPn("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + gdz.C(ex));
                    }
                }
                finally
                {
                    meta.uf("operation", (gIg)null);
                }
            }
        }

        /// <summary>
        /// Runs after the operation and writes the formatter's closing output A.rX() to U when it
        /// is not empty.
        /// </summary>
        protected internal void l()
        {
            if (A != null && U != null)
            {
                try
                {
                    System.String formatted = A.rX();
                    if (!gnL.H(formatted))
                    {
                        U.Iw(gdS.FR(formatted));
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new gPn("rsb:call", "Unable to write feed formatter output to template stream.");
                }
            }
        }


        public virtual void Ih(gmX e)
        {
            try
            {
                // K must run first. It resets the per-run fields, resolves bmu and sets the flags
                // that tell the finally block below which context pushes to undo.
                this.K(e);

                N(e);

                try
                {
                    // With a return pattern, rows come from v. Paging replay and the bmu call are
                    // both bypassed.
                    if (p != null)
                    {
                        v(e);
                    }
                    else
                    {
                        if (y)
                        {
                            s(e);
                        }

                        // bml is raised by s when a cached list was replayed, and in that case the
                        // operation itself is not run.
                        if (!bml)
                        {
                            bmu.uu(e, false);
                        }
                    }
                }
                catch (gPF) { } //rsb:break
                catch (gPn error)
                {
                    if (!(error is gPF))
                    {
                        C(e, error);
                    }
                }
                catch (Exception ex)
                {
                    String op = g.un("_op", true);
                    if (op == null)
                    {
                        op = "";
                    }
                    else
                    {
                        op += " ";
                    }
                    throw new gPO("rsb:call", "Operation " + op + "failed with the error: " + gdz.C(ex), this.V);
                }

                l();

                try
                {
                    // When an error is pending, neither follow-up handler runs. Otherwise bmn runs
                    // if any item reached cp, and P runs if none did.
                    if (i == null)
                    {
                        if (B && bmn != null)
                        {
                            bmn.Ih(e);
                        }

                        if (!B && P != null)
                        {
                            P.Ih(e);
                        }
                    }
                }
                catch (gPn error)
                {
                    C(e, error);
                }

                // The collected list is stored only when the run finished with no pending error.
                if ((bmi != null || (y && !bml)) && i == null)
                {
                    W(e);
                }

                // In collect mode items were only stored during the run. Here the cache key is
                // written into g under bmh, a is raised so that T stops collecting, and the output
                // item is rendered once through cp.
                if (bmh != null)
                {
                    g.uX(bmh, bnd);
                    a = true;
                    cp(e, bmt);
                }
            }
            finally
            {
                // Each pop is guarded by the flag K raised when it pushed, so a failure partway
                // through K undoes only what had been pushed.
                if (bna)
                {
                    e.d();
                }
                if (J)
                {
                    e.qi();
                }
                if (bnb)
                {
                    e.qH();
                }
                if (d != null)
                {
                    e.o().E(d);
                }
                if (bmf != null)
                {
                    e.o().E(bmf);
                }
                if (G)
                {
                    e.qJ();
                }
                e.bpz.e = savedAuthToken;
                if (hasHttpSettings)
                {
                    e.W(httpSettings);
                }
                // Re-registers the items captured in K as bms and O under the out and meta names,
                // replacing bmt and n, which were registered there for the run.
                if (c != null && bms != null)
                {
                    String name = gnL.pM(c.W(e));
                    e.o().U(name, bms);
                }
                if (bmq != null && this.O != null)
                {
                    String name = gnL.pM(bmq.W(e));
                    e.o().U(name, this.O);
                }
                // The pending error is rethrown only after all of the restoring above has been
                // done.
                if (i != null)
                {
                    throw i;
                }
            }
        }

        public void cp(gmX e, gPI h)
        {
            Y++;
            B = true; //Notify that something has been sent to the response
            if (y)
            {
                // Items outside page bmx of size bmy are dropped. With bmx 2 and bmy 10, Y values
                // 1–10 and 21 onward return here, and 11–20 are rendered. Page 0 drops every item,
                // because Y > 0 always holds.
                if (Y <= (bmx - 1) * bmy || (Y > bmx * bmy))
                {
                    //The params state that this leve should not be rendered 
                    return;
                }
            }

            if (h == null)
            {
                return;
            }

            // In collect mode, meaning bmh is set and a is not yet raised, the item is only stored
            // by T and is not rendered.
            if (bmh != null && !a)
            {
                T(e);
            }
            else
            {
                x(e, h);
            }
        }

        protected internal void x(gmX context, gPI item)
        {
            g.uX("_index", "" + Y);
            try
            {
                // The first rendered item of a run gets an empty separator and runs bmj once.
                // Later items get "," or the sep value, so three items joined by their _separator
                // give a,b,c.
                String sep = ",";
                if (separator != null)
                {
                    sep = separator.W(context);
                }
                // The item is pushed by both SW and SG. The inner finally pops both through qi and
                // qH.
                context.SW(item);
                context.SG(item);
                if (!F)
                {
                    if (bmj != null) bmj.Ih(context);
                    sep = "";
                }
                F = true;
                g.uf("_separator", sep);

                gIP children = V.J().C();
                while (children.qp())
                {
                    gWT child = (gWT)children.qg();
                    gFI handler = (gFI)child.x;
                    if (handler != null)
                    {
                        handler.Ih(context);
                    }
                }

                if (pushCurrentItem)
                {
                    context.Sq(context.N());
                }

                if (A != null && U != null)
                {
                    o(item);
                }

                // The snapshot is taken after the children have run, so it includes any changes
                // they made.
                T(context);

            }
            catch (gPP)
            {
            }
            catch (gPn error)
            {
                C(context, error);
            }
            finally
            {
                // u (the finally child) runs even when the children failed. The inner finally then
                // pops the two pushes above.
                try
                {
                    if (u != null)
                    {
                        u.Ih(context);
                    }
                }
                finally
                {
                    item.qY("*");
                    context.qi();
                    context.qH();

                    // i is cleared before the throw, so a later check of i in Ih's finally does
                    // not throw the same error a second time.
                    if (i != null)
                    {
                        // Throw an exception 
                        gPn error = i;
                        i = null;
                        throw error;
                    }
                }
            }
        }

        /// <summary>
        /// Formats a copy of one item with A.Ia and writes any non-empty result to U, rethrowing an
        /// IOException as gPn.
        /// </summary>
        protected internal void o(gPI item)
        {
            if (A != null && U != null)
            {
                try
                {
                    String formatted = A.Ia(new gTO(gPI.l(item, false)));

                    if (!gnL.H(formatted))
                    {
                        U.Iw(gdS.FR(formatted));
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new gPn("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + gdz.C(ex));
                }
            }
        }

        /// <summary>
        /// Each handler receives the error through R just before its Ih, so the handled flag it
        /// reports refers only to this error.
        /// </summary>
        protected internal void C(gmX context, gPn error)
        {
            bool handled = false;
            try
            {
                // Handlers are tried in declaration order and the first to report handled stops
                // the search. An error thrown inside a handler becomes pending; otherwise an unhandled
                // original error does.
                for (int idx = 0; idx < this.m.U(); idx++)
                {
                    gFK handler = ((gFK)this.m.Q(idx));
                    handler.R(error);
                    handler.Ih(context);
                    handled = handler.x();
                    if (handled)
                    {
                        break;
                    }
                }
            }
            catch (gPn nested)
            {
                i = nested;
                handled = true;
            }

            if (!handled)
            {
                i = error;
            }
        }

        protected internal void K(gmX context)
        {
            // Saved before anything else, so Ih's finally can restore the token even if K throws
            // later.
            savedAuthToken = context.bpz.e;
            context.H();
            context.Se(bmo);

            // set managed object to false 
            this.F = false;
            B = false;
            i = null;
            Y = 0;
            bml = false;
            bnb = false;
            J = false;
            G = false;
            bna = false;
            a = false;
            y = false;
            bmy = -1;
            bmx = 1;

            hasHttpSettings = false;
            String op = bmv.W(context);
            try
            {
                g.uf("_op", op);
                // A failure to resolve the operation is rethrown as gPO naming the op.
                bmu = gnL.o(context, V.cjd.D, op);
            }
            catch (gPn)
            {
                throw new gPO("rsb:call", "Unable to load the operation " + op + ".", this.V);
            }

            // A bmh without a cache name makes the name "feed", which also turns on collection in
            // T and storage in W.
            if (bmh != null && bmi == null)
            {
                bmi = "feed";
            }

            httpSettings.e = bmv.W(context);
            if (D != null)
            {
                httpSettings.l = D.W(context);
            }
            if (bmz != null)
            {
                httpSettings.o = bmz.W(context);
            }
            if (bne != null)
            {
                httpSettings.w = bne.W(context);
                context.bpz.e = httpSettings.w;
            }
            if (bmr != null)
            {
                httpSettings.x = bmr.W(context);
            }
            if (this.H != null)
            {
                // The scheme is evaluated on each run: basic maps to 0, digest to 1, and any other
                // value throws.
                String scheme = this.H.W(context);
                if (gAF.P(scheme, "basic"))
                {
                    httpSettings.V = 0;
                }
                else if (gAF.P(scheme, "digest"))
                {
                    httpSettings.V = 1;
                }
                else
                {
                    throw new gPO("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.V);
                }
            }
            if (M != null)
            {
                httpSettings.bky = M.W(context);
            }
            if (proxyHost != null)
            {
                httpSettings.a = proxyHost.W(context);
            }
            if (proxyPort != null)
            {
                httpSettings.bla = gnL.C(proxyPort.W(context));
            }
            if (proxyUser != null)
            {
                httpSettings.S = proxyUser.W(context);
            }
            if (proxyPassword != null)
            {
                httpSettings.D = proxyPassword.W(context);
            }
            if (proxyAuthType != null)
            {
                String scheme = proxyAuthType.W(context);
                if (gAF.P(scheme, "basic"))
                {
                    httpSettings.blb = 0;
                }
                else if (gAF.P(scheme, "digest"))
                {
                    httpSettings.blb = 1;
                }
                else
                {
                    throw new gPO("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", this.V);
                }
            }
            if (proxySslType != null)
            {
                String sslType = proxySslType.W(context);
                sslType = sslType.ToLower();
                // Matching is by prefix after lowercasing, so "automatic" maps to 0, "always" to
                // 1, "never" to 2 and "tunnel" to 3.
                if (sslType.StartsWith("auto"))
                {
                    httpSettings.blc = 0;
                }
                else if (sslType.StartsWith("always"))
                {
                    httpSettings.blc = 1;
                }
                else if (sslType.StartsWith("never"))
                {
                    httpSettings.blc = 2;
                }
                else if (sslType.StartsWith("tunnel"))
                {
                    httpSettings.blc = 3;
                }
                else
                {
                    throw new gPO("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", this.V);
                }
            }
            context.x(httpSettings);
            // Tells Ih's finally to pass httpSettings to e.W, and only once this point has been
            // reached.
            hasHttpSettings = true;

            // For example, page "3" with pagesize "25" gives bmx 3 and bmy 25, and page "3"
            // without pagesize gives bmy 10. Page "0" leaves bmy at -1 but still raises y.
            if (w != null)
            {
                String page = w.W(context);
                if (gnL.pn(page))
                {
                    bmx = gnL.C(page);
                    if (bmx > 0)
                    {
                        bmy = 10;
                        if (E != null)
                        {
                            String pageSizeText = E.W(context);
                            int pageSize = gnL.C(pageSizeText);
                            if (pageSize > 0)
                            {
                                bmy = pageSize;
                            }
                        }
                    }
                    y = true;
                }
            }

            // When pagesize is set, this block recomputes both values. A missing page, or one
            // rejected by gnL.pn, becomes 1, and a size that is not positive becomes 10.
            if (E != null)
            {
                String page;
                if (w != null)
                {
                    page = w.W(context);
                }
                else
                {
                    page = "1";
                }

                if (gnL.pn(page))
                {
                    bmx = gnL.C(page);
                }
                else
                {
                    bmx = 1;
                }

                String pageSizeText = E.W(context);
                int pageSize = gnL.C(pageSizeText);
                if (pageSize > 0)
                {
                    bmy = pageSize;
                }
                else
                {
                    bmy = 10;
                }
                y = true;
            }

            if (bmk != null)
            {
                A = context.A(bmk.W(context));
            }

            context.SV(this);

            bna = true;

            U = context.l();

            // The output item's name comes from context.SD applied to bmw, which is "_out" by
            // default; Ih's finally passes that name to e.o().E.
            d = context.SD(bmw);
            bmt = context.Z(d);
            if (ignorePrefix != null)
            {
                gIg prefixes = gnL.gg(ignorePrefix, ",");
                if (prefixes.U() > 0)
                {
                    bmt.d(prefixes);
                }
            }
            bmt.IV();
            bmt.Iz(g);

            bmf = context.SD(bmp);
            n = context.Z(bmf);

            if (b != null)
            {
                // The in value is lowercased and split into names. Each named item is copied
                // attribute by attribute into bmm, walking from the last name to the first, and a
                // missing item throws.
                gIg inputNames = gnL.gg(b.W(context).ToLower(), null);
                bmm = new gPI("rsb:call input_reference");
                for (int idx = inputNames.U() - 1; idx >= 0; idx--)
                {
                    gPI inputItem = context.SS((String)inputNames.Q(idx));
                    if (inputItem == null)
                    {
                        throw new gPO("rsb:call", "Item " + b.W(context) + " used as an input item does not exist.", this.V);
                    }
                    gIg attrNames = inputItem.ub("*", true);
                    for (int attrIdx = 0; attrIdx < attrNames.U(); attrIdx++)
                    {
                        String attrName = (String)attrNames.Q(attrIdx);
                        gIg attrValues = inputItem.uj(attrName, true);
                        bmm.uf(attrName, attrValues);
                    }
                }
            }

            // For the run, the out name points at bmt, and bms keeps the item found there before,
            // so that Ih can restore it.
            if (c != null)
            {
                String itemName = gnL.pM(c.W(context));
                bms = context.Z(itemName);
                bmt.Iz(bms);
                context.o().U(itemName, bmt);
            }
            if (bmq != null)
            {
                String itemName = gnL.pM(bmq.W(context));
                this.O = context.Z(itemName);
                n.Iz(this.O);
                context.o().U(itemName, n);
            }

            if (bmi != null || y)
            {
                bnc = new gIg();
                bnd = bmi + "/" + bmv.W(context);
                String query = gnL.J(context.C());
                if (!query.Equals(""))
                {
                    int queryPos = bnd.IndexOf('?');
                    bnd = bnd + (queryPos == -1 ? "?" : "&") + query;
                }
                bnd = "rsbcache://local/mem/" + gnL.i(bnd);
            }

            // J, bnb and G record these three pushes so that Ih's finally pops exactly them.
            if (bmm != null)
            {
                context.SW(bmm);
                J = true;
            }
            if (bmt != null)
            {
                context.SG(bmt);
                bnb = true;
            }
            if (n != null)
            {
                context.Sp(n);
                G = true;
            }
            bmt.Iz(context.C());
        }

        /// <summary>
        /// Replays a list cached by an earlier run with the same key. Index 0 is the meta snapshot
        /// and is pushed for the whole replay. Each later row is put first in bmt.IO(), passed to
        /// context.Sf, then removed. A list holding only the meta entry, or no current HttpContext,
        /// means nothing is replayed and bml stays false.
        /// </summary>
        protected internal void s(gmX context)
        {
            if (System.Web.HttpContext.Current != null)
            {
                gIg saved = (gIg)System.Web.HttpContext.Current.Cache.Get(bnd);
                if (saved != null && saved.U() > 1)
                {
                    //Replay in the same order that it was saved 
                    //By convention the first element is the _meta element - this is 
                    //written and read accordingly 
                    bml = true;

                    try
                    {
                        gPI meta = new gPI();
                        gPI savedMeta = ((gPI)saved.Q(0));
                        meta.Iz(savedMeta);
                        context.Sp(meta);

                        for (int idx = 1; idx < saved.U(); idx++)
                        {
                            gPI row = ((gPI)saved.Q(idx));
                            bmt.IO().i(row, 0);
                            try
                            {
                                context.Sf(bmt);
                            }
                            finally
                            {
                                bmt.IO().J(0);
                            }
                        }
                    }
                    finally
                    {
                        context.qJ();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the op through a gmn built from the element's ckc value and the return pattern.
        /// Each row from index 1 onward is loaded into bmt, passed to context.Sf, and then cleared
        /// with qY("*").
        /// </summary>
        protected internal void v(gmX context)
        {
            gmn call = new gmn(gnL.B(V.cjd.ckc), bmv.W(context));
            call.G = gmn.B;
            call.V = gmn.R;
            call.bos = gnL.Z(context, p.W(context));
            call.bov = true;
            call.v(context);

            for (int idx = 1; (idx < call.E()); idx++)
            {
                bmt.uD(call.K(idx), false);
                context.Sf(bmt);
                bmt.qY("*");
            }
        }

        /// <summary>
        /// Attaches recognised children. Catch handlers pile up in m in order, while P, bmj and bmn
        /// keep only the last such child, and a second gmP child throws. V.G is applied to each
        /// recognised child, and all other children are ignored here.
        /// </summary>
        public void IX(gWT e)
        {
            //Check for rsb:catch
            if (e.x is gFK)
            {
                V.G(e);
                this.m.T(e.x);
            }
            else if (e.x is gPL)
            {
                V.G(e);
                P = (gPL)e.x;
            }
            else if (e.x is gmm)
            {
                V.G(e);
                bmj = (gmm)e.x;
            }
            else if (e.x is gTT)
            {
                V.G(e);
                bmn = (gTT)e.x;
            }
            else if (e.x is gmP)
            {
                if (u == null)
                {
                    u = (gmP)e.x;
                }
                else
                {
                    throw new gPO("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", this.V);
                }
                V.G(e);
            }
        }


        /// <summary>
        /// Runs only when bmi is set, even if T collected rows for paging alone. It records bnd
        /// under feed.x in the _feeds item and passes the list to context.bpx.U under that key.
        /// </summary>
        protected internal void W(gmX context)
        {
            //If the response was saved..write it to the cache
            if (bmi != null)
            {
                gnS feed = gnL.pv(bmi);
                gPI feeds = context.Z("_feeds");
                feeds.uw(feed.x, bnd);

                context.bpx.U(bnd, bnc);
            }
        }

    }

}
