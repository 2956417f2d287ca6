/*
 * Holds one command to send through a client: its text, a numeric command code, the client and the
 * options read from it. n() creates the request lazily the first time something needs it: a
 * field-list request for code 4 and a query request otherwise. Parameters, values and execution
 * all go through that same request. D picks the result type from the command code, copies two
 * client settings into it, and H sends the request into it; o runs the describe path and wraps the
 * result's columns as metadata. uF closes the result and releases or resets the client.
 */
using System;

namespace dmp220p
{
    internal class WFF : KC
    {
        /// <summary>
        /// clientOptions is read once here from client.w(); a null client leaves it null, and later
        /// calls that use this.client need a client.
        /// </summary>
        public WFF(string text, int code, WFa client)
        {
            this.commandText.U(text);
            this.commandCode = code;
            this.client = client;
            this.clientOptions = ((client == null) ? null : client.w());
        }

        /// <summary>
        /// Used with a converter only: the command text stays empty and commandCode stays 0 until
        /// X(text, code) sets them.
        /// </summary>
        public WFF(WFa client, lmx converter)
        {
            this.converter = converter;
            this.client = client;
            this.clientOptions = ((client == null) ? null : client.w());
        }

        /// <summary>
        /// Changes only text and code. If n() has already built the request, that request keeps the
        /// earlier text, because n() builds a request only while none exists.
        /// </summary>
        public void X(string text, int code)
        {
            this.commandText.U(text);
            this.commandCode = code;
        }

        public Jr uh()
        {
            Jr result = this.client.i();
            return result;
        }

        public string uW()
        {
            string result = "0";
            return result;
        }

        public lmF f()
        {
            return this.metaData;
        }

        public lmx ug()
        {
            lmx result = this.converter;
            return result;
        }

        public void Ch(lmx value)
        {
        }

        public lmV uB()
        {
            return null;
        }

        public void CW(lmV value)
        {
        }

        /// <summary>
        /// Cleanup runs in a fixed order: the metadata's M() value goes back to the request, the
        /// result is drained through E(), and then the client is handled. When client.b() holds,
        /// the client goes to P() and the reference is dropped, so later calls find no client.
        /// Otherwise kH() runs, and q(false) follows if j() holds. metaData is cleared last, so a
        /// second call skips the first step.
        /// </summary>
        public void uF()
        {
            bool flag = this.metaData != null;
            if (flag)
            {
                // request is non-null here, because metaData is set only by o(), which calls H and
                // therefore n().
                this.request.f(this.metaData.M());
            }
            flag = (this.result != null);
            if (flag)
            {
                this.result.E();
            }
            flag = (this.client != null);
            if (flag)
            {
                flag = this.client.b();
                if (flag)
                {
                    this.client.P();
                    this.client = null;
                }
                else
                {
                    this.client.kH();
                    flag = this.client.j();
                    if (flag)
                    {
                        this.client.q(false);
                    }
                }
            }
            this.metaData = null;
        }

        public void CC(bool value)
        {
            this.statementOption = value;
        }

        public bool uY()
        {
            bool result = this.statementOption;
            return result;
        }

        public WFa c()
        {
            WFa result = this.client;
            return result;
        }

        public WFg v()
        {
            WFg result = this.D(false);
            return result;
        }

        /// <summary>
        /// Chooses the result type from commandCode: 4 gives a WYB, 18 gives a WFB fed with the
        /// request's cxw options, and any other code gives a plain WFg. For 18, n() must run first
        /// because the WFB constructor reads request.cxw. Every result gets the client's y() and
        /// X() settings through y and G before H sends the request with describeOnly false.
        /// Example: code 18 with download_folder and binlog_filename options yields a WFB whose own
        /// eI call writes the file.
        /// </summary>
        public WFg D(bool option)
        {
            bool flag = this.commandCode == 4;
            if (flag)
            {
                this.result = new WYB(null, this.client);
            }
            else
            {
                flag = (this.commandCode == 18);
                if (flag)
                {
                    this.n();
                    this.result = new WFB(null, this.client, this.request.cxw);
                }
                else
                {
                    this.result = new WFg(null, this.client);
                }
            }
            this.result.y(this.c().y());
            this.result.G(this.c().X());
            this.H(false, option);
            return this.result;
        }

        public void v(WFh value)
        {
            this.n();
            this.request.A(value);
        }

        /// <summary>
        /// Runs the describe path. The result is created with this statement as owner, and H calls
        /// request.c instead of request.R. The metadata is built from the result's columns and its
        /// w() flags and is kept for uF.
        /// </summary>
        public lmF o()
        {
            this.result = new WFg(this, this.client);
            this.result.y(this.c().y());
            this.result.G(this.c().X());
            this.H(true, false);
            this.metaData = new WFO(lmS.w(this.result.WN()), null, this.result.w());
            return this.metaData;
        }

        /// <summary>
        /// Executes and returns the result's WQ() only when b() holds on it, and 0 otherwise. For a
        /// plain WFg, b() means an OK-only response (state 1), and WQ() is the count taken from
        /// that packet.
        /// </summary>
        public int A()
        {
            WFg wfg = this.v();
            int result;
            if (wfg.b())
            {
                result = wfg.WQ();
            }
            else
            {
                result = 0;
            }
            return result;
        }

        public void X(string name, int index, string value)
        {
            this.hh(1, index, name, value);
        }

        public void M(string name)
        {
            this.hh(2, -1, name, null);
        }

        public void j()
        {
            bool flag = this.request != null;
            if (flag)
            {
                this.request.s();
            }
        }

        public void E(ldp value)
        {
            this.mode = value;
        }

        /// <summary>
        /// Kind 1 comes from X(name, index, value); kind 2 comes from M(name), with index -1 and no
        /// value.
        /// </summary>
        private void hh(int kind, int index, string name, string value)
        {
            this.n();
            this.request.hh(kind, index, name, value);
        }

        public void j(string value)
        {
            this.n();
            this.request.y(value);
        }

        /// <summary>
        /// Creates the request once. For code 4 the WFI is stored both as fieldListRequest and as
        /// request; otherwise a WFr is stored as queryRequest and request. Both are initialised
        /// from client.n(), the current command text and clientOptions, so the text must be set
        /// before the first call.
        /// </summary>
        private void n()
        {
            bool flag = this.request == null;
            if (flag)
            {
                flag = (this.commandCode == 4);
                if (flag)
                {
                    this.fieldListRequest = new WFI();
                    this.fieldListRequest.y(this.client.n(), this.commandText.D(), this.clientOptions);
                    this.request = this.fieldListRequest;
                }
                else
                {
                    this.queryRequest = new WFr();
                    this.queryRequest.y(this.client.n(), this.commandText.D(), this.clientOptions);
                    this.request = this.queryRequest;
                }
            }
        }

        /// <summary>
        /// Makes sure a request exists, then calls result.Wp() on the new result unless client.b()
        /// holds, wrapping any failure as a 'Statement' uI. ForwardOnly mode sets client.q(true)
        /// before sending. describeOnly picks request.c; otherwise request.R receives the result
        /// and the option flag.
        /// </summary>
        private void H(bool describeOnly, bool option)
        {
            this.n();
            try
            {
                bool flag;
                flag = !this.client.b();
                if (flag)
                {
                    this.result.Wp();
                }
            }
            catch (Exception ex)
            {
                throw new uI("Statement", hzl.X(ex));
            }
            bool flag2 = this.mode == ldp.ForwardOnly;
            if (flag2)
            {
                this.client.q(true);
            }
            bool flag3 = describeOnly;
            if (flag3)
            {
                this.request.c(this.result);
            }
            else
            {
                this.request.R(this.result, option);
            }
        }

        public string L()
        {
            string result = this.commandText.D();
            return result;
        }

        public int uC()
        {
            int num = this.queryTimeout;
            return num;
        }

        /// <summary>
        /// Stored here and also passed to the client at once, so a client must be present.
        /// </summary>
        public void CS(int value)
        {
            this.queryTimeout = value;
            this.client.n(value);
        }

        public bool uu()
        {
            bool result = true;
            return result;
        }

        public void Cl(bool value)
        {
        }

        private lmx converter;

        private int commandCode;

        private WFa client;

        private WFV clientOptions;

        private WFg result;

        /// <summary>
        /// Refers to whichever of queryRequest or fieldListRequest n() created.
        /// </summary>
        private WFr request;

        private WFr queryRequest;

        private WFI fieldListRequest;

        private WFO metaData;

        private bool statementOption;

        private hzV commandText = new hzV();

        /// <summary>
        /// Only ForwardOnly changes how H prepares the client.
        /// </summary>
        private ldp mode = ldp.Unspecified;

        /// <summary>
        /// Stays -1 until CS sets a timeout.
        /// </summary>
        private int queryTimeout = -1;
    }
}
