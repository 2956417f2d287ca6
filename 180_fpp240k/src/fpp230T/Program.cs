/*
 * Steers connection setup and request exchanges, mostly by choosing the next message to send after
 * each server response. euK sets its host and port from an endpoint before the base setup and,
 * when a target server type is set, checks whether the server is a standby, learned either from a
 * reported in_hot_standby parameter or from a query. euW and euL run the startup, cancel and
 * secure-connection handshakes: SS supplies the first message and IY answers each response,
 * returning null or the shared empty message when no specific reply is due. euJ, eWo and eWG
 * handle extended query execution and data copying, with flags set in one callback and read in a
 * later one.
 */
using System;

namespace fpp230T
{
    /* Connection that checks the server against the requested target server type */
    internal sealed partial class euK : euT
    {
        /* Source of the host name and the port */
        private euF endpoint;

        /* Whether the server is a standby */
        private bool isStandby = false;

        /* Whether the type of the server is known */
        private bool standbyKnown = false;

        /// <summary>
        /// endpoint is read later by aT for the host and the port.
        /// </summary>
        internal euK(vT t, int i, eus u, euF f) : base(t, i, u)
        {
            endpoint = f;
        }

        /*
         *  Determines the type of the server via "SELECT pg_is_in_recovery()"
         */
        private void QueryServerType()
        {
            Te te = null;
            try
            {
                // Sent through vQ; the first value of the result decides isStandby.
                te = this.vQ("SELECT pg_is_in_recovery()");
                /* Server has sent an empty response */
                if ( !te.WM() )
                {
                    // This throw is caught by the catch below, so an empty response also leads to
                    // t(true) and a rethrow.
                    throw new Exception("Type of server not recognized.");
                }
                // The value bS(0, 16) is cast to string and parsed by yW.Mn with false as the
                // default.
                isStandby = yW.Mn((string)te.bS(0, 16), false);
                standbyKnown = true;
                this.QS().bo("in_hot_standby", isStandby ? "f" : "t");
            }
            catch (Exception)
            {
                if ( te != null )
                {
                    te.WD();
                }
                /* Close connection and free resources */
                t(true);
                throw;
            }
        }

        /*
         * Checks whether the server suits the requested target server type
         */
        private void CheckServerType(IR i)
        {
            /* Any server type: no need to check */
            if (i == IR.any )
            {
                // Every path of this method ends in a throw: eun where the server is accepted, euc
                // where it is not.
                throw new eun(this);
            }
            /* We need to know whether the server is a primary or secondary */
            if ( !standbyKnown)
            {
                // The query runs only when DY has not already received in_hot_standby from the
                // server.
                QueryServerType();
            }
            /* Server is primary, but we need a secondary ... */
            if (i == IR.secondary)
            {
                if ( !isStandby )
                {
                    // The strict targets pass true as the second argument of euc, and the prefer
                    // targets pass false.
                    throw new euc("Secondary server not found among listed ones.", true, this);
                }
            }
            /* Server is a secondary, but we need a primary ... */
            else if (i == IR.primary)
            {
                if ( isStandby )
                {
                    throw new euc("Primary server not found among listed ones.", true, this);
                }
            }
            else if (i == IR.preferSecondary )
            {
                if ( !isStandby )
                {
                    throw new euc("Preferred secondary or primary server not found or inactive.", false, this);
                }
            }
            else if (i == IR.preferPrimary )
            {
                if ( isStandby )
                {
                    throw new euc("Preferred primary or secondary server not found or inactive.", false, this);
                }
            }
            // Reached when the server suits the target, and also for a target value none of the
            // branches above handles.
            throw new eun(this);
        }

        /*
         * Get the host name
         */
        private String GetHost()
        {
            string s = endpoint.V();
            return s;
        }

        /*
         * Get the TCP port number
         */
        private int GetPort()
        {
            int i = endpoint.s();
            return i;
        }

        /*
         * Handle a parameter reported by the server
         */
        protected internal override void DY(String k, String t)
        {
            // Catching in_hot_standby here lets CheckServerType skip its query; all other
            // parameters go to the base handler.
            if (eeF.N(k, "in_hot_standby"))
            {
                isStandby = yW.Mn(t, false);
                standbyKnown = true;
            }
            else
            {
                base.DY(k, t);
            }
        }

        protected internal override void aT()
        {
            // Host and port must be set before base.aT() runs.
            vH(GetHost());
            vE(GetPort());
            IR target = IR.any;
            /* Check the value of the TargetServerType setting */
            String setting = QS().WD("targetServerType");
            // Without a setting the target stays any and no check or query happens.
            bool specified = !yW.LL(setting);
            /* TargetServerType is specified */
            if ( specified )
            {
                /* Primary */
                if (yW.Ma(setting, "primary") || yW.Ma(setting, "master"))
                {
                    // Each target accepts two spellings; a value matching none leaves the target
                    // at any, which CheckServerType accepts at once.
                    target = IR.primary;
                }
                /* Secondary */
                else if (yW.Ma(setting, "secondary") || yW.Ma(setting, "slave"))
                {
                    target = IR.secondary;
                }
                /* PreferPrimary */
                else if (yW.Ma(setting, "preferPrimary") || yW.Ma(setting, "preferMaster"))
                {
                    target = IR.preferPrimary;
                }
                /* PreferSecondary */
                else if (yW.Ma(setting, "preferSecondary") || yW.Ma(setting, "preferSlave"))
                {
                    target = IR.preferSecondary;
                }
            }
            base.aT();
            // The check runs only after base.aT() returns and when F() is 0 or 3.
            if (specified && (F() == 0 || F() == 3))
            {
                this.CheckServerType(target);
            }
        }
    }

    /* Startup or cancel handshake */
    internal sealed class euW : euv<eAF>
    {
        private int processId;
        private int secretKey;
        private pKJ<string[]> serverParameters;
        private bool isCancelRequest;

        protected internal override eWv SS(eAF a)
        {
            // serverParameters holds the list returned by a.k(), and IY adds each reported
            // run-time parameter to it.
            serverParameters = a.k();
            // Only an eAT argument leads to a cancel request; any other eAF starts a normal
            // startup.
            isCancelRequest = (object)a is eAT;
            eWv f;
            if ( !isCancelRequest )
            {
                f = new eWL();
            }
            else
            {
                // The cancel request carries a.t() and a.d() as its process id and secret key.
                f = new eWh(((eAT)((object)a)).t(), ((eAT)((object)a)).d());
            }
            eWv b = f;
            return b;
        }

        protected internal override eWv IY(eAF a, eWv b, eQz f)
        {
            eWv j;
            /* Server request for authentication */
            if ( f.ae().k(ehz.k) )
            {
                eip g = (eip)(object)f;
                if ( !g.Q() )
                {
                    /* Reply according to the requested authentication method */
                    if ( g.i() )
                    {
                        j = new eWQ();
                        return j;
                    }
                    if ( g.N() )
                    {
                        j = new eWi(g.F());
                        return j;
                    }
                    if ( g.J() )
                    {
                        j = new eWA(g.F());
                        return j;
                    }
                    if ( g.P() )
                    {
                        j = new eWb(g.F());
                        return j;
                    }
                    if ( g.R() )
                    {
                        j = new eWJ(g.F());
                        return j;
                    }
                    // For g.m() the data goes to a.O and the default reply is returned.
                    if ( g.m() )
                    {
                        a.O(g.F());
                    }
                    else
                    {
                        if ( g.B() )
                        {
                            j = new eWz(g.F());
                            return j;
                        }
                        // When g.d() is true nothing specific is sent; otherwise g.O() yields eLo
                        // and any other method throws.
                        if ( !g.d() )
                        {
                            if ( g.O() )
                            {
                                j = new eLo();
                                return j;
                            }
                            throw new Exception("Not supported authorization method");
                        }
                    }
                }
            }
            /* Process id and secret key of the backend */
            else if (f.ae().k(ehz.J))
            {
                eie keyData = (eie)(object)f;
                processId = keyData.G();
                secretKey = keyData.k();
                // The pair is kept in this handshake and also handed to a.
                a.c(processId);
                a.H(secretKey);
            }
            /* Run-time parameter reported by the server */
            else if (f.ae().k(ehz.d))
            {
                eiX y = (eiX)(object)f;
                string l = y.k();
                string m = y.J();

                // The name timezone is stored as servertimezone; every other name is kept as
                // received.
                if ( yW.Ma(l, "timezone") )
                {
                    l = "servertimezone";
                }
                serverParameters.Add(new string[2]
                {
                    l,
                    m
                });
            }
            else if (f.ae().k(ehz.M))
            {
                // ehz.M ends the exchange with null.
                j = null;
                return j;
            }
            // Any other response gets null for a cancel request and the shared empty message
            // otherwise.
            j = isCancelRequest ? null : eWv.g;
            return j;
        }

        public override string ToString()
        {
            string dv = "Handshake";
            return dv;
        }
    }

    /* Handshake negotiating a secure connection */
    internal sealed class euL : euv<eAF>
    {

        protected internal override eWv IY(eAF a, eWv b, eQz f)
        {
            // Only eiG responses are examined, and every path returns null.
            if ( (object)f is eiG )
            {
                /* Server answer to the SSL request */
                if ( !((eiG)(object)f).V() )
                {
                    throw new Exception("Server declined secure connection");
                }
                // After the server accepts, FR().t() and then FR().m() are called, in that order.
                a.m().FR().t();
                a.m().FR().m();
            }
            eWv j = null;
            return j;
        }

        protected internal override eWv SS(eAF a)
        {
            /* Prepare for SSL negotiation */
            t().G();
            // The request goes out only after t().G() has run.
            eWv b = new eWW();
            return b;
        }

        public override String ToString()
        {
            string dv = "Handshake with SSL";
            return dv;
        }
    }

    /* Request for executing an SQL command */
    internal class euJ : eui<eAu>
    {
        /* Whether a parameter description has been received */
        private bool parameterDescribed;

        /* Whether the query takes the simple path */
        private bool useSimplePath;

        /* Whether the query has a portal name */
        private bool hasPortal;

        /* Name of the portal */
        private String portalName;

        /*
         * Returns and resets the simple path flag
         */
        protected internal Boolean H()
        {
            // The finally clears the flag after its value is read, so one setting is seen by a
            // single H() call: true, then false.
            try
            {
                return useSimplePath;
            }
            finally
            {
                useSimplePath = false;
            }
        }

        protected internal override eWv SS(eAu b)
        {
            // hasPortal follows b.R(), while portalName, read only by ToString, is stored only
            // when eAi.l is set.
            hasPortal = !yW.LL(b.R());
            if (eAi.l)
            {
                portalName = b.R();
            }
            eWv f = base.SS(b);
            return f;
        }

        protected internal override eWv Sh(eAu b)
        {
            eWv f;
            // Calling H() consumes the simple-path flag: when it was set only eLc with the portal
            // name is sent, otherwise eLe.
            if ( !H() )
            {
                f = new eLe(b.L(), b.N(), b.w());
            }
            else
            {
                f = new eLc(b.R());
            }
            return f;
        }

        protected internal override eWv IY(eAu b, eWv f, eQz g)
        {
            eWv h;
            // When QU() holds, ehz.n marks a received parameter description, and the next ehz.M
            // sends eLX and clears the mark; that ehz.M then skips the portal step below.
            if ( ((eAy)b).m().QU() )
            {
                if ( g.ae().k(ehz.n) )
                {
                    this.parameterDescribed = true;
                } else if ( g.ae().k(ehz.M) && this.parameterDescribed )
                {
                    this.parameterDescribed = false;
                    h = new eLX(b.R(), b.w(), b.N());
                    return h;
                }
            }

            // An ehz.M with a portal and no simple path sends eLn(true, name) once, because
            // hasPortal is cleared first.
            if ( g.ae().k(ehz.M) && this.hasPortal && !useSimplePath)
            {
                this.hasPortal = false;
                h = new eLn(true, b.R());
                return h;
            }

            // These four response kinds get the empty message; all others go to the base handler.
            bool b3 = g.ae().k(ehz.n) || g.ae().k(ehz.U) || g.ae().k(ehz.s) || g.ae().k(ehz.y);
            h = ( b3 ) ? eWv.g : base.IY(b, f, g);
            return h;
        }

        protected internal override eWv Dp(eAu b, eWv f)
        {
            // The next message depends on the type of the previous one, and QU() selects one of
            // two orders.
            bool b2 = ((eAy)b).m().QU();
            eWv j;
            if ( b2 )
            {
                bool b3 = f.ae().k(ehb.a);
                if ( b3 )
                {
                    j = new eLR(false, b.w());
                } else
                {
                    bool b4 = f.ae().k(ehb.E);
                    if (b4)
                    {
                        j = new eLp();
                    } else
                    {
                        bool b5 = f.ae().k(ehb.F);
                        if ( b5 )
                        {
                            j = new eLc(b.R());
                        } else
                        {
                            // ehb.n and ehb.B both lead to eLp; any other type goes to the base
                            // handler.
                            j = ( f.ae().k(ehb.n) || f.ae().k(ehb.B) )? new eLp(): base.Dp(b, f);
                        }
                    }
                }
            } else
            {
                // Without QU() the order is: eLX after ehb.a, eLR with true after ehb.F, eLc after
                // ehb.E.
                bool b3 = f.ae().k(ehb.a);
                if ( b3 )
                {
                    j = new eLX(b.R(), b.w(), b.N());
                } else
                {
                    bool b4 = f.ae().k(ehb.F);
                    if ( b4 )
                    {
                        j = new eLR(true, b.R());
                    } else
                    {
                        bool b5 = f.ae().k(ehb.E);
                        if ( b5 )
                        {
                            j = new eLc(b.R());
                        } else
                        {
                            j = ( f.ae().k(ehb.n) || f.ae().k(ehb.B) )? new eLp(): base.Dp(b, f);
                        }
                    }
                }
            }
            return j;
        }

        protected internal override Boolean Db(eAu b, eQz f)
        {
            bool b2 = f.ae().k(ehz.s);
            bool b3;
            if ( b2 )
            {
                // The simple path is chosen only on ehz.s, with a non-empty portal name and the
                // connection status Idle; then the result is true without the base check.
                this.useSimplePath = !yW.LL(b.R()) && ((eAy)b).m().Fv() == eLK.Idle;
                b3 = this.useSimplePath || base.Db(b, f);
            } else
            {
                b3 = base.Db(b, f);
            }
            return b3;
        }

        /*
         * Get the simple path flag
         */
        public Boolean Q()
        {
            // Reads the flag without clearing it, unlike H().
            bool b = useSimplePath;
            return b;
        }

        public override String ToString()
        {
            // The portal name shows only when SS stored it.
            string a = yW.LL(portalName) ? "Run query (extended)" : "Run query (extended, portal '" + portalName + "')";
            return a;
        }
    }

    /*
     * Request for executing an SQL command with parameters
     */
    internal sealed class eWo : euJ
    {
        /// <summary>
        /// Same as euJ.Sh, except that eLX replaces eLe when the simple path is not taken.
        /// </summary>
        protected internal override eWv Sh(eAu b)
        {
            eWv f;
            if ( !H() )
            {
                f = new eLX(b.R(), b.w(), b.N());
            }
            else
            {
                f = new eLc(b.R());
            }
            return f;
        }

        public override String ToString()
        {
            string a = "Bind and exec with parameters";
            return a;
        }
    }

    /* Request for copying data to the server */
    internal sealed class eWG : eui<eAQ>
    {
        /// <summary>
        /// Set when eLF is sent, so eLF goes out at most once per instance.
        /// </summary>
        internal bool x;

        protected internal override eWv Dp(eAQ b, eWv f)
        {
            eWv g;
            // After an ehb.J message nothing more is sent.
            if ( f.ae().k(ehb.J) )
            {
                g = null;
            } else
            {
                if ( !x && b.R() )
                {
                    x = true;
                    g = new eLF();
                } else
                {
                    g = null;
                }

            }
            return g;
        }

        protected internal override eWv IY(eAQ b, eWv f, eQz g)
        {
            /* Send the data when the server is ready to receive it */
            if ( g.ae().k(ehz.A) || g.ae().k(ehz.B) )
            {
                // On ehz.A or ehz.B the data from b.d() is wrapped in eLy; null data falls through
                // to the base handler.
                byte[] data = b.d();
                if ( data != null )
                {
                    eLy eLy = new eLy(data);
                    return eLy;
                }
            }
            // All other responses, and these two when there is no data, get the base handler's
            // reply.
            eWv h = base.IY(b, f, g);
            return h;
        }

        public override String ToString()
        {
            string b = "Run Copy From";
            return b;
        }
    }
}
