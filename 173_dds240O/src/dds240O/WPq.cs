/*
 * Serves as the base for command channels. It keeps the pty and terminal settings, the command and
 * its line ending, a finished flag and the exit status, and it routes channel data to kab. pMH
 * clears per-run state, Vj copies configuration from another instance, and rI records the
 * exit-status and exit-signal requests.
 */
using System;

namespace dds240O
{
    internal class WPq : Wyz
    {
        private bool requestPty = true;
        private String terminalType = "vt100";
        private int terminalWidth = 80;
        private int terminalHeight = 24;
        private bool terminalOption = false;
        private byte[] terminalModes = dgz.u;
        private bool finished = false;
        private int exitStatus = 0;
        protected internal long kfh = 0L;
        private String command = "";
        private String lineEnding = dgz.M;
        private String exitSignalMessage = "";
        protected internal String W = "";
        protected internal dmg t = null;
        public WPq(String name) : base(name)
        {
        }
        /// <summary>
        /// Resets only run state, the command, the line ending, W and t; pty and terminal settings
        /// are kept, so subclasses that want defaults set them before calling this.
        /// </summary>
        public override void pMH()
        {
            finished = false;
            exitStatus = 0;
            kfh = 0;
            base.a = 0;
            command = "";
            lineEnding = dgz.M;
            this.W = "";
            t = null;
        }
        /// <summary>
        /// Copies configuration only and leaves finished, exitStatus and kfh unchanged; the cast
        /// throws if other is not a WPq.
        /// </summary>
        public override void Vj(Wyz other)
        {
            command = ((WPq)other).command;
            lineEnding = ((WPq)other).lineEnding;
            this.W = ((WPq)other).W;
            t = ((WPq)other).t;
            requestPty = ((WPq)other).requestPty;
            terminalType = ((WPq)other).terminalType;
            terminalWidth = ((WPq)other).terminalWidth;
            terminalHeight = ((WPq)other).terminalHeight;
            terminalOption = ((WPq)other).terminalOption;
            terminalModes = ((WPq)other).terminalModes;
        }
        public void a(bool value)
        {
            finished = value;
        }
        public void P(String value)
        {
            lineEnding = value;
        }
        public void Q(String value)
        {
            this.W = value;
        }
        public void R(bool value)
        {
            requestPty = value;
        }
        public void J(String value)
        {
            terminalType = value;
        }
        public void g(int value)
        {
            terminalWidth = value;
        }
        public void v(int value)
        {
            terminalHeight = value;
        }
        public void C(bool value)
        {
            terminalOption = value;
        }
        public void s(byte[] modes)
        {
            terminalModes = modes;
        }
        public bool U()
        {
            return finished;
        }
        public int a()
        {
            return exitStatus;
        }
        public String F()
        {
            return command;
        }
        public String P()
        {
            return lineEnding;
        }
        public String o()
        {
            return this.W;
        }
        public bool v()
        {
            return this.requestPty;
        }
        public String C()
        {
            return this.terminalType;
        }
        public int l()
        {
            return terminalWidth;
        }
        public int T()
        {
            return terminalHeight;
        }
        public bool s()
        {
            return terminalOption;
        }
        public byte[] w()
        {
            return terminalModes;
        }
        /// <summary>
        /// Adds the current line ending unless the value is empty or already ends with it, so P
        /// should be set before this; for example, with a newline, "ls" becomes "ls" followed by
        /// the newline.
        /// </summary>
        public void n(String value)
        {
            if ((!IWz.Dg(value) && (!value.EndsWith(lineEnding, System.StringComparison.Ordinal))))
            {
                value += lineEnding;
            }
            command = value;
        }
        public virtual void pMu(byte[] data)
        {
            if (kab != null)
            {
                kab.Q(p, this, data);
            }
        }
        public virtual void pMS(byte[] data)
        {
            if (kab != null)
            {
                kab.m(p, this, data);
            }
        }
        /// <summary>
        /// The run is marked finished before the channel is released, so loops waiting on U() stop.
        /// </summary>
        public override void pMt()
        {
            finished = true;
            IIL.h(j);
            base.l();
        }
        public override void pMr(dUO packet)
        {
            byte[] data = packet.MP();
            pMS(data);
        }
        /// <summary>
        /// Type 1 extended data goes to pMu; any other type is reported as error 304.
        /// </summary>
        public override void pMj(dUO packet)
        {
            int dataType = packet.Md();
            if (dataType == 1)
            {
                byte[] data = packet.MP();
                pMu(data);
            }
            else
            {
                kab.P(p, 304, ("Unexpected channel extended data type: " + dataType + "."));
            }
        }
        public override void rI(String requestType, dUO packet, bool[] result)
        {
            if (requestType.Equals("exit-status"))
            {
                exitStatus = packet.Md();
            }
            else if (requestType.Equals("exit-signal"))
            {
                packet.Ms();
                packet.R();
                exitSignalMessage = packet.rJ("UTF-8");
                packet.Ms();
            }
            else if ((kab.ts() && requestType.Equals("keepalive@openssh.com")))
            {
                result[0] = false;
                return;
            }
            result[0] = true;
        }
    }
}
