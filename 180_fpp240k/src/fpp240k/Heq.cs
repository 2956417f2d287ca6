/*
 * Front end over a network transport for one host and port. It starts with an HNN and a default
 * HNe logger, pushes settings, options and callbacks down to the transport, and logs outgoing data
 * before sending it. Calling C(true) swaps in an HNO. The methods that apply only to HNO or only
 * to HNN check the current transport type and do nothing otherwise. Because C(true) replaces the
 * transport object, anything set earlier on the HNN (options from K, log, id, receiver) is not
 * carried over and must be applied again afterwards.
 */
using System;

namespace fpp240k
{
    internal class Heq
    {
        private HeA transport;

        private string host;

        private int port;

        private HNL logger;

        public Heq(string host, int port)
        {
            this.host = host;
            this.port = port;
            transport = new HNN(host, port);
            logger = new HNe();
        }

        public void K(cL settings)
        {
            // Only ce settings are applied; any other type returns without touching the transport.
            if (!(settings is ce))
            {
                return;
            }
            LpZ<string> options = Bq.Yv((ce)settings);
            using (NfB<String> enumerator = options.u())
            {
                while (enumerator.MoveNext())
                {
                    String text = enumerator.get_Current();
                    transport.Fi(text);
                }
            }
            // SSLIncludeCertChain=true is added after the option strings from Bq.Yv, and
            // Hc.n(settings) goes to rv last.
            transport.Fi("SSLIncludeCertChain=true");
            transport.rv(Hc.n(settings));
        }

        public void H()
        {
            transport.Fi("LogSSHPackets=true");
        }

        public void C(bool useSsh)
        {
            if (useSsh)
            {
                // The new HNO gets only host and port here, and the logger is left as it was.
                transport = new HNO();
                transport.rt(host);
                transport.rD(port);
            }
        }

        public void n(string value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).O(value);
            }
        }

        public void q(int value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).R(value);
            }
        }

        public void X(string value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).V(value);
            }
        }

        public void R(string value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).g(value);
            }
        }

        public void u(string value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).T(value);
            }
        }

        public string f(string option)
        {
            string result = transport.Fi(option);
            return result;
        }

        public void H(int value)
        {
            transport.rj(value);
        }

        public void H(int a, string b, string c, string e)
        {
            transport.lj(a, b, c, e);
        }

        public void p(int a, string b, string c, string e)
        {
            if (transport is HNO)
            {
                ((HNO)transport).ll(a, b, c, e);
            }
        }

        public void L(string value)
        {
            if (transport is HNO)
            {
                ((HNO)transport).J(value);
            }
        }

        public void E(string value)
        {
            transport.re(value);
        }

        public void S(Js log)
        {
            // The transport and the logger receive the same log, and O does the same with the id.
            transport.rs(log);
            if (logger != null)
            {
                logger.rb(log);
            }
        }

        public void O(string id)
        {
            transport.rM(id);
            if (logger != null)
            {
                logger.rY(id);
            }
        }

        public void CK(HKw receiver)
        {
            // A receiver that is an HNL also replaces the logger and is installed directly. Any
            // other receiver is wrapped in a HeZ with the current logger, so incoming blocks are
            // logged before they reach it. A HeZ keeps the logger it was given, even if a later CK
            // replaces this.logger.
            if (receiver is HNL)
            {
                logger = (HNL)receiver;
                transport.rh(receiver);
            }
            else
            {
                transport.rh(new HeZ(receiver, logger));
            }
        }

        public void CC(string value)
        {
            transport.ro(value);
        }

        public void Cn(string value)
        {
            transport.rP(value);
        }

        public void Cq(int value)
        {
            transport.rN(value);
        }

        public void Cw(string value)
        {
            transport.rk(value);
        }

        public void CY(string value)
        {
            transport.rw(value);
        }

        public void Cj(int value)
        {
            transport.rG(value);
        }

        public bool p()
        {
            bool result = transport.ao();
            return result;
        }

        public void CX(bool value)
        {
            try
            {
                transport.rU(value);
            }
            catch (Dcf ex)
            {
                string message = vG.vn(ex);
                // A Dcf whose text from vG.vn already contains host:port is rethrown unchanged.
                // Otherwise it is wrapped in a new Dcf: host db, port 5432 and text "timed out"
                // give "Unable to connect to db:5432: timed out", with the original as inner
                // exception.
                if (message.Contains(host + ":" + port))
                {
                    throw;
                }
                object[] parts = new object[6]
                {
                    "Unable to connect to ",
                    host,
                    ":",
                    port,
                    ": ",
                    message
                };
                message = string.Concat(parts);
                throw new Dcf(message, ex);
            }
        }

        public void S()
        {
            transport.ac();
        }

        public void d()
        {
            transport.aw();
        }

        public void g()
        {
            transport.aG();
        }

        public void Ci(NN value)
        {
            if (transport is HNN)
            {
                ((HNN)transport).d(value);
            }
        }

        public void J(byte[] data, int offset, int length)
        {
            // The outgoing block is logged before it is sent. Null data skips the logger but is
            // still passed to MU.
            if (logger != null && data != null)
            {
                logger.MD(data, offset, length);
            }
            transport.MU(data, offset, length);
        }
    }
}
