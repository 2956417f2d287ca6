/*
 * Collects connection settings for a host and port and forwards them to a builder, which starts as
 * an ECW and is replaced by an ECO when L(true) is called. Most setters pass their value straight
 * to the current builder. The ECO-only setters check the builder's type and do nothing while it is
 * still an ECW, so L(true) has to come before them. Settings objects reach the builder through a
 * only when they are IQ.
 */
using System;

using System.Runtime.CompilerServices;



namespace fensato

{

    internal class EdX

    {

        private EdA builder;



        private string host;



        private int port;



        public EdX(string hostName, int portNumber)

        {

            host = hostName;

            port = portNumber;

            builder = new ECW(hostName, portNumber);

        }



        public void a(IO settings)

        {
            // Settings that are not IQ are ignored entirely. For IQ, each property string from
            // fS.Dk goes to qt in turn, then the fixed chain flag is added, and finally qO
            // receives Qy.c(settings).
            if (settings is IQ)
            {

                VJI<string> properties = fS.Dk((IQ)settings);

                var enumerator = properties.m();
                try
                {
                    while (enumerator.MoveNext())
                    {

                        var property = enumerator.Current;
                        builder.qt(property);
                    }
                }
                finally
                {
                    // The enumerator is disposed even if qt throws partway through the properties.
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                builder.qt("SSLIncludeCertChain=true");

                builder.qO(Qy.c(settings));
            }
        }



        public void L(bool enabled)
        {

            if (enabled)

            {

                // A new ECO replaces the current builder, so nothing already passed to the
                // previous builder carries over; calling L(true) again also drops earlier ECO
                // settings.
                builder = new ECO();

                ((ECO)builder).qq(host);

                ((ECO)builder).qx(port);

            }

        }




        public void g(string value)

        {

            // This does nothing unless L(true) ran first; the same check guards each ECO-only
            // setter below.
            if (builder is ECO)

            {

                ((ECO)builder).I(value);

            }

        }



        public void j(int value)

        {

            if (builder is ECO)

            {

                ((ECO)builder).Q(value);

            }

        }



        public void w(string value)

        {

            if (builder is ECO)

            {

                ((ECO)builder).S(value);

            }

        }



        public void T(string value)

        {

            if (builder is ECO)

            {

                ((ECO)builder).V(value);

            }

        }



        public void X(string value)

        {

            if (builder is ECO)

            {

                ((ECO)builder).r(value);

            }

        }



        /// <summary>
        /// Unlike the other setters, this returns whatever the builder's qt returns for the value.
        /// </summary>
        public string K(string value)

        {

            string result = builder.qt(value);

            return result;

        }



        public void Y(int value)

        {

            builder.qN(value);

        }



        public void Y(int kind, string name, string value, string extra)

        {

            builder.Ws(kind, name, value, extra);

        }



        public void S(int kind, string name, string value, string extra)

        {

            if (builder is ECO)

            {

                ((ECO)builder).m(kind, name, value, extra);

            }

        }



        public void Q(string value)

        {

            if (builder is ECO)

            {

                ((ECO)builder).n(value);

            }

        }



        public void Z(string value)

        {

            builder.qJ(value);

        }



        public void uC(ry value)

        {

            builder.qk(value);

        }



        public void uu(string value)

        {

            builder.qE(value);

        }



        public void uO(EUT value)

        {

            builder.qA(value);

        }



        public void uN(byte[] value)

        {

            builder.qB(value);

        }



        public void uM(string value)

        {

            builder.qd(value);

        }



        public void ua(string value)

        {

            builder.qR(value);

        }



        public void ud(int value)

        {

            builder.ql(value);

        }



        public void uH(string value)

        {

            builder.qi(value);

        }



        public void uL(string value)

        {

            builder.qs(value);

        }



        public void ug(int value)

        {

            builder.qG(value);

        }



        public bool V()

        {

            bool result = builder.xB();

            return result;

        }



        public void uj(bool value)

        {

            builder.qy(value);

        }



        public void a()

        {

            builder.xd();

        }



        public void w()

        {

            builder.xi();

        }



        public void X()

        {

            builder.xs();

        }

    }

}
