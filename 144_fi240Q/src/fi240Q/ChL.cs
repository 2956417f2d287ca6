/*
 * Socket transport whose writes collect in writeBuffer until aR sends them in one call, and whose
 * reads wait for bytes that arrive through aO. aV builds both buffers and the socket, then applies
 * any SSL object given earlier through n, the firewall settings, the timeout and the internal
 * config entries, and finally calls socket.Lu(true). The instance registers itself with the socket
 * through Rj. aO, its ChY member, appends received bytes under syncRoot and pulses a waiting
 * reader. dE blocks up to the timeout until len bytes are buffered and returns either len or 0.
 */
using System;
using System.Threading;

namespace fi240Q
{
    internal class ChL : hYe, ChY
    {
        private CCt socket;
        private hIA properties;
        private int timeout = 0;
        private GO writeBuffer;
        private GO readBuffer;
        private int port;
        private string host;

        private tj logger;
        private FY ssl;
        private object syncRoot = new object();

        public ChL(string host, int port, hIA prop, tj logger)
        {
            this.host = host;
            this.port = port;
            properties = prop;
            this.logger = logger;
        }

        /// <summary>
        /// Must be called before aV to take effect, since SSL is applied only while aV builds the
        /// socket.
        /// </summary>
        public void n(FY ssl)
        {
            this.ssl = ssl;
        }

        public override void aV()
        {
            try
            {
                writeBuffer = new GO();
                readBuffer = new GO();
                socket = new CCt(host, port);
                if (ssl != null)
                {
                    socket.Ls(ssl);
                }
                // Firewall settings are applied only when FirewallServer is non-empty, and the
                // user and password only when FirewallUser is non-empty.
                String firewallServer = properties.OU("FirewallServer");
                int firewallPort = jF.oX(properties.OU("FirewallPort"), 0);
                String firewallUser = properties.OU("FirewallUser");
                String firewallPassword = properties.OU("FirewallPassword");
                String firewallType = properties.OU("FirewallType");
                if (!jF.oI(firewallServer))
                {
                    socket.LY(firewallServer);
                    socket.LR(firewallPort);
                    if (!jF.oI(firewallUser))
                    {
                        socket.LL(firewallUser);
                        socket.LW(firewallPassword);
                    }
                    // FirewallType maps to LE codes: none 0, tunnel 1, socks4 2, socks5 3. Any
                    // other value leaves LE uncalled.
                    if (hdP.C(firewallType, "none"))
                    {
                        socket.LE(0);
                    }
                    else if (hdP.C(firewallType, "tunnel"))
                    {
                        socket.LE(1);
                    }
                    else if (hdP.C(firewallType, "socks4"))
                    {
                        socket.LE(2);
                    }
                    else if (hdP.C(firewallType, "socks5"))
                    {
                        socket.LE(3);
                    }
                }
                // Timeout is read in seconds with 30 as the fallback and stored in milliseconds,
                // e.g. "10" gives 10000. A value of 0 leaves dE without a deadline.
                timeout = (jF.oX(properties.OU("Timeout"), 30)) * 1000;
                socket.Rk(logger);
                socket.Rj(this);
                socket.RL(timeout);
                // Each indexed "internalconfig" value, from 0 to the count minus 1, is passed to
                // socket.T in order.
                if (properties.Of("internalconfig") > 0)
                {
                    int num = properties.Of("internalconfig");
                    for (int a = 0; a < num; a++)
                    {
                        socket.T(properties.Ua("internalconfig", a));
                    }
                }
                socket.Lu(true);
            }
            catch (Exception ex)
            {
                // Every setup failure becomes hLC, with the original exception as the inner
                // exception.
                throw new hLC(jF.na(ex), ex);
            }
        }

        /// <summary>
        /// After the first call the socket is null, so repeat calls do nothing and aY reports
        /// false.
        /// </summary>
        public override void aS()
        {
            if (socket != null)
            {
                socket.F();
                socket = null;
            }
        }

        /// <summary>
        /// The deadline is htM.T() plus timeout, in the same units. With timeout 0, dueTime stays
        /// -1 and the wait has no limit. Each pass waits up to 20 ms on syncRoot, or less when aO
        /// pulses, and then re-reads the buffered count.
        /// </summary>
        public override int dE(byte[] buf, int off, int len)
        {
            long dueTime = -1L;
            if (timeout > 0)
            {
                dueTime = htM.T() + (long)timeout;
            }
            int num = readBuffer.r();
            while (num < len)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    Monitor.Wait(syncRoot, 20);
                    num = readBuffer.r();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
                // On expiry the loop ends short and the method returns 0, leaving any partial
                // bytes buffered for a later call.
                if (dueTime > 0 && (htM.T() > dueTime))
                {
                    break;
                }
            }
            bool lockTaken2 = false;
            try
            {
                // Copying and removing the first len bytes happen under one lock, so aO cannot
                // append between them.
                Monitor.Enter(syncRoot, ref lockTaken2);
                if (num >= len)
                {
                    byte[] src = readBuffer.n(0, len);
                    htM.F(src, 0, buf, off, len);
                    readBuffer.Q(0, len);
                    return len;
                }
            }
            finally
            {
                if (lockTaken2)
                {
                    Monitor.Exit(syncRoot);
                }
            }

            return 0;
        }

        public override void dl(byte[] buf, int off, int len)
        {
            try
            {
                this.writeBuffer.s(buf, off, len);
            }
            catch (tW ex)
            {
                throw new hLC(jF.na(ex), ex);
            }
        }

        public override void aR()
        {
            try
            {
                // writeBuffer.w runs only after Rh returns, so when sending throws that step is
                // skipped.
                byte[] data = this.writeBuffer.e();
                socket.Rh(data);
                this.writeBuffer.w();
            }
            catch (Exception ex)
            {
                // Only KQB messages are inspected. The listed connection-loss texts get a
                // Gj("Transport") inner exception; anything else keeps the original exception as
                // the inner exception. The outer message always comes from jF.na(ex).
                string message = null;
                if (ex is KQB)
                {
                    message = ex.Message;
                }
                Exception inner = null;
                if (message != null)
                {
                    if (message.Equals("Action impossible while not connected."))
                    {
                        inner = new Gj("Transport", message);
                    }
                    else if (message.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
                    {
                        inner = new Gj("Transport", message);
                    }
                    else if (message.StartsWith("Connection failed: An existing connection was forcibly closed") | message.StartsWith("Connection failed: Connection reset by peer"))
                    {
                        inner = new Gj("Transport", message);
                    }
                    else if (message.StartsWith("Connection Closed"))
                    {
                        inner = new Gj("Transport", message);
                    }
                    else if (message.Contains("An established connection was aborted by the software in your host machine"))
                    {
                        inner = new Gj("Transport", message);
                    }
                }
                throw new hLC(jF.na(ex), inner == null ? ex : inner);
            }
        }

        /// <summary>
        /// Appends under syncRoot and wakes one reader blocked in dE; the result is always true.
        /// </summary>
        public bool aO(byte[] buf)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(syncRoot, ref lockTaken);
                this.readBuffer.w(buf);
                Monitor.Pulse(syncRoot);
                return true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        public override bool aY()
        {
            bool result;
            if (socket != null)
            {
                result = socket.B();
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Disposal closes the socket through aS.
        /// </summary>
        protected override void Kc(bool disposing)
        {
            aS();
        }
    }
}
