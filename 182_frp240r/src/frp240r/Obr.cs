/*
 * Runs the startup handshake for a YJz command, or a cancel request when the command is a YTJ. Dm
 * sends OFc or an OFr built from the YTJ's V() and R(). Fo answers each reply. r replies go
 * through an ordered chain of tests, each yielding its own follow-up request. l replies pass d()
 * and O() to the command, G replies append name/value pairs to the list from M(), and b ends the
 * exchange.
 */
using frp240r;
#nullable disable

#region

using System;

#endregion

namespace frp240r
{
    internal sealed class Obr : ObM<YJz>
    {
        protected internal override OFH Dm(YJz command)
        {
            // Pairs added by Fo go into the list M() returned here.
            serverParameters = command.M();
            cancelling = command is YTJ;
            OFH request;
            if (!cancelling)
            {
                request = new OFc();
            }
            else
            {
                // OFr is one of the types after which ObM.O returns without reading, so a cancel
                // sends one message and reads no reply.
                request = new OFr(((YTJ)command).V(), ((YTJ)command).R());
            }
            return request;
        }

        protected internal override OFH Fo(YJz command, OFH request, OGr response)
        {
            if (response.AK().W(BackendMessageType.r))
            {
                // Replies where E() holds skip the chain and reach the default return. Otherwise
                // the first test that holds, in this order, decides the result.
                if (!((Ydq)response).E())
                {
                    Ydq auth = (Ydq)response;
                    if (auth.R())
                    {
                        return new OFE();
                    }
                    if (auth.x())
                    {
                        return new OFA(auth.L());
                    }
                    if (auth.I())
                    {
                        return new OFX(auth.L());
                    }
                    if (auth.t())
                    {
                        // t() sends nothing new; OFH.R only keeps the loop reading.
                        return OFH.R;
                    }
                    if (auth.M())
                    {
                        return new OFq(auth.L());
                    }
                    if (auth.q())
                    {
                        return new OFi(auth.L());
                    }
                    // B() passes L() to command.x and then reaches the default return.
                    if (auth.B())
                    {
                        command.x(auth.L());
                    }
                    else
                    {
                        if (auth.c())
                        {
                            return new OFN(auth.L());
                        }
                        // When W() holds nothing is sent. When neither W() nor u() holds, the
                        // method is rejected with an exception.
                        if (!auth.W())
                        {
                            if (auth.u())
                            {
                                return new OFP();
                            }
                            throw new System.Exception("Not supported authorization method");
                        }
                    }
                }
            }
            else if (response.AK().W(BackendMessageType.l))
            {
                processId = ((YdP)response).d();
                secretKey = ((YdP)response).O();
                command.L(processId);
                command.E(secretKey);
            }
            else if (response.AK().W(BackendMessageType.G))
            {
                string name = ((YdW)response).eT();
                string value = ((YdW)response).eb();
                // A parameter that cJ.DE matches to "timezone" is stored under "servertimezone",
                // so timezone=UTC is added as {"servertimezone", "UTC"}.
                if (cJ.DE(name, "timezone"))
                {
                    name = "servertimezone";
                }
                string[] pair = new string[2];
                pair[0] = name;
                pair[1] = value;
                serverParameters.Add(pair);
            }
            else if (response.AK().W(BackendMessageType.b))
            {
                return null;
            }
            // For a cancel, any reply ends the exchange. For a handshake, every reply except b
            // returns OFH.R to keep reading.
            return cancelling ? null : OFH.R;
        }

        public override string ToString()
        {
            string name = "Handshake";
            return name;
        }

        private int processId;

        private int secretKey;

        private JMJ<string[]> serverParameters;

        private bool cancelling;
    }
}
