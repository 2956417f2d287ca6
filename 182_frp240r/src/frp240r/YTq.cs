/*
 * Holds connection settings for one host and port in an args object, a YTF by default, plus a
 * packet logger, a YTb by default. Setters forward to args; those that apply only to YTz check the
 * type and do nothing otherwise. W(true) swaps args for a fresh YTz carrying only host and port,
 * dropping settings already applied. The log and log name go to both args and the packet logger,
 * outgoing data is logged before it is sent, and AW connects and adds host and port to error
 * messages that lack them.
 */
using System;

namespace frp240r
{
    class YTq
    {
        private YTN args;
        private string remoteHost;
        private int remotePort;
        private YTG packetLogger;

        public YTq(string host, int port)
        {
            remoteHost = host;
            remotePort = port;
            args = new YTF(host, port);
            packetLogger = new YTb();
        }

        public void k(qO runtime)
        {
            // Runtimes other than qY leave args untouched.
            if (!(runtime is qY))
                return;
            var settings = lz.Pv((qY)runtime);
            var items = settings.B();
            // The enumerator is disposed in finally even if vF throws. SSLIncludeCertChain=true
            // and the YK.g value are added after the loop, so they come after the listed items.
            try
            {
                while (items.MoveNext())
                {
                    args.vF(items.Current);
                }
            }
            finally
            {
                if (items != null)
                    ((IDisposable)items).Dispose();
            }
            args.vF("SSLIncludeCertChain=true");
            args.vb(YK.g(runtime));
        }

        public void a()
        {
            args.vF("LogSSHPackets=true");
        }

        public void W(bool control)
        {
            // Call this before other setters: the replacement loses everything set on the previous
            // args, and W(false) keeps the current object.
            if (control)
            {
                args = new YTz();
                args.ve(remoteHost);
                args.vp(remotePort);
            }
        }

        public void V(string path)
        {
            if (args is YTz)
            {
                ((YTz)args).q(path);
            }
        }

        public void h(int major)
        {
            if (args is YTz)
            {
                ((YTz)args).W(major);
            }
        }

        public void P(string protocol)
        {
            if (args is YTz)
            {
                ((YTz)args).M(protocol);
            }
        }

        public void n(string device)
        {
            if (args is YTz)
            {
                ((YTz)args).B(device);
            }
        }

        public void s(string ip)
        {
            if (args is YTz)
            {
                ((YTz)args).E(ip);
            }
        }

        public string d(string key)
        {
            var ret = args.vF(key);
            return ret;
        }

        public void u(int readtimeout)
        {
            args.vi(readtimeout);
        }

        public void f(int cancel, string host, string port, string proxy)
        {
            args.lG(cancel, host, port, proxy);
        }

        public void R(int cancel, string host, string port, string proxy)
        {
            if (args is YTz)
            {
                ((YTz)args).lF(cancel, host, port, proxy);
            }
        }

        public void j(string attempted)
        {
            if (args is YTz)
            {
                ((YTz)args).g(attempted);
            }
        }

        public void c(string options)
        {
            args.vy(options);
        }

        public void x(HM key)
        {
            args.vX(key);
            // packetLogger is never null in practice: the constructor sets it, and z replaces it
            // only with a non-null YTG.
            if (packetLogger != null)
            {
                packetLogger.vZ(key);
            }
        }

        public void B(string path)
        {
            args.vC(path);
            if (packetLogger != null)
            {
                packetLogger.AK(path);
            }
        }

        public void z(Ydc packet)
        {
            // A sink that is itself a YTG becomes the logger and is passed on unwrapped. Any other
            // sink is wrapped in a YTW holding the logger current at this moment.
            if (packet is YTG)
            {
                packetLogger = (YTG)packet;
                args.vm(packet);
            }
            else
                args.vm(new YTW(packet, packetLogger));
        }

        public void AF(string filename)
        {
            args.vo(filename);
        }

        public void AA(string filename)
        {
            args.vw(filename);
        }

        public void Ay(int max)
        {
            args.vN(max);
        }

        public void Ak(string keystore)
        {
            args.vH(keystore);
        }

        public void Ao(string certificate)
        {
            args.vD(certificate);
        }

        public void AQ(int max)
        {
            args.vv(max);
        }

        public bool x()
        {
            var ret = args.eU();
            return ret;
        }

        public void AW(bool compress)
        {
            try
            {
                args.vA(compress);
            }
            catch (ViN vde)
            {
                var cause = cJ.XX(vde);
                // If the message already names host:port, for example "db:5432", the original
                // exception is rethrown unchanged. Otherwise a new ViN prefixed with "Unable to
                // connect to host:port: " wraps it.
                if (cause.Contains(string.Concat(remoteHost, ":", remotePort)))
                    throw;
                cause = String.Concat("Unable to connect to ", remoteHost, ":", remotePort, ": ", cause);
                throw new ViN(cause, vde);
            }
        }

        public void h()
        {
            args.eo();
        }

        public void q()
        {
            args.eH();
        }

        public void B()
        {
            args.eD();
        }

        public void Al(TG key)
        {
            if (args is YTF)
            {
                ((YTF)args).x(key);
            }
        }

        public void d(byte[] data, int pos, int len)
        {
            // Outgoing data is logged only when it is non-null, but args.Fw is called either way.
            if (packetLogger != null && data != null)
            {
                packetLogger.FH(data, pos, len);
            }
            args.Fw(data, pos, len);
        }
    }
}
