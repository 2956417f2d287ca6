using System;

namespace fi240Q
{
    /// <summary>
    /// Base SSH-2 session channel holding the terminal and command settings.
    /// </summary>
    internal class KKW : KIs
    {
        /// <summary>
        /// On by default; KKQ turns it off for command execution.
        /// </summary>
        private bool requestPty = true; // If to request (tty) pseudo terminal.

        private string terminalType = "vt100";

        private int terminalWidth = 80;

        private int terminalHeight = 24;

        private bool singleConnection = false;

        private byte[] terminalModes = CjA.c;

        /// <summary>
        /// Set once the channel is open and cleared again by Mfc, so waits on B() cannot return
        /// early on a channel being reused.
        /// </summary>
        private bool opened = false;

        private int exitStatus = 0;

        protected internal long D = 0L;

        private string command = "";

        private string commandSuffix = CjA.P; // Suffix appended to commands.

        private string exitSignalMessage = "";

        /// <summary>
        /// A <code>String</code> representing a file path.
        /// </summary>
        protected internal string Y = "";

        /// <summary>
        /// The stream whose data is sent to stdin.
        /// </summary>
        protected internal CLY kia = null;

        public KKW(string name)
        : base(name)
        {
        }

        /// <summary>
        /// Release resources that can be released before the session is disconnected.
        /// </summary>
        public override void Mfc()
        {
            // Only per-run state is cleared here; the terminal settings stay in place for reuse.
            opened = false;
            exitStatus = 0;
            D = 0L;
            base.
            K = 0;
            command = "";
            commandSuffix = CjA.P;
            Y = "";
            kia = null;
        }

        /// <summary>
        /// The other channel must be a KKW or the casts throw. Arrays and the stdin stream are
        /// shared, not copied.
        /// </summary>
        public override void Mcd(KIs other)
        {
            command = ((KKW) other).command;
            commandSuffix = ((KKW) other).commandSuffix;
            Y = ((KKW) other).Y;
            kia = ((KKW) other).kia;
            requestPty = ((KKW) other).requestPty;
            terminalType = ((KKW) other).terminalType;
            terminalWidth = ((KKW) other).terminalWidth;
            terminalHeight = ((KKW) other).terminalHeight;
            singleConnection = ((KKW) other).singleConnection;
            terminalModes = ((KKW) other).terminalModes;
        }

        /// <summary>
        /// Set the flag that indicates that the channel is open.
        /// </summary>
        /// <param name="value">
        /// A <code>bool</code> value to set flag replacing default, <code>false</code>.
        /// </param>
        public void I(bool value)
        {
            opened = value;
        }

        /// <summary>
        /// Set the suffix appended to commands.
        /// </summary>
        /// <param name="value">
        /// A <code>String</code> to set replacing default, CjA.P.
        /// </param>
        public void r(string value)
        {
            commandSuffix = value;
        }

        public void j(string value)
        {
            Y = value;
        }

        public void C(bool value)
        {
            requestPty = value;
        }

        /// <summary>
        /// Set a terminal type, disabling the default value.
        /// </summary>
        /// <param name="value">
        /// A <code>String</code> to be set.
        /// </param>
        public void y(string value)
        {
            terminalType = value;
        }

        /// <summary>
        /// Set the width of the terminal to be requested as a pseudo terminal,
        /// replacing the default value, 80.
        /// </summary>
        /// <param name="value">
        /// An <code>int</code> value of terminal width.
        /// </param>
        public void e(int value)
        {
            terminalWidth = value;
        }

        /// <summary>
        /// Set the height of the terminal to be requested as a pseudo terminal,
        /// replacing the default value, 24.
        /// </summary>
        /// <param name="value">
        /// An <code>int</code> value of terminal height.
        /// </param>
        public void F(int value)
        {
            terminalHeight = value;
        }

        public void x(bool value)
        {
            singleConnection = value;
        }

        public void u(byte[] value)
        {
            terminalModes = value;
        }

        /// <summary>
        /// Returns whether the channel is open.
        /// </summary>
        /// <returns></returns>
        public bool B()
        {
            bool result = opened;
            return result;
        }

        public int F()
        {
            int result = exitStatus;
            return result;
        }

        public string h()
        {
            string result = command;
            return result;
        }

        /// <summary>
        /// Returns the command suffix string, replacing the default value, CjA.P.
        /// </summary>
        /// <returns>
        /// A <code>string</code> value of set or default command suffix string.
        /// </returns>
        public string C()
        {
            string result = commandSuffix;
            return result;
        }

        public string I()
        {
            string result = Y;
            return result;
        }

        public bool j()
        {
            bool result = requestPty;
            return result;
        }

        public string Q()
        {
            string result = terminalType;
            return result;
        }

        public int A()
        {
            int result = terminalWidth;
            return result;
        }

        public int e()
        {
            int result = terminalHeight;
            return result;
        }

        public bool s()
        {
            bool result = singleConnection;
            return result;
        }

        public byte[] L()
        {
            byte[] result = terminalModes;
            return result;
        }

        public void o(string value)
        {
            // The suffix is added only once. An empty command is stored unchanged, so nothing is
            // sent for it.
            if (!KWe.Fe(value) && !value.EndsWith(commandSuffix, System.StringComparison.Ordinal))
            {
                value += commandSuffix;
            }

            command = value;
        }

        public virtual void MXE(byte[] data)
        {
            if (base.Y != null)
            {
                base.Y.j(g, (KIe) this, data);
            }
        }

        public virtual void MXl(byte[] data)
        {
            if (base.Y != null)
            {
                base.Y.e(g, this, data);
            }
        }

        /// <summary>
        /// Marks the channel open before the base call so that waiters see the flag when they are
        /// woken.
        /// </summary>
        public override void MfJ()
        {
            opened = true;
            KWN.L(base.Q);
            base.
            C();
        }

        public override void MXW(CxL message)
        {
            byte[] data = message.ss();
            MXl(data);
        }

        public override void MXd(CxL message)
        {
            int type = message.o();

            // Only extended data type 1 is taken as stderr; any other type is reported as error
            // 304 and dropped.
            if (type == 1)
            {
                byte[] data = message.ss();

                MXE(data);
            }
            else
            {
                base.Y.L(g, 304, "Unexpected channel extended data type: " + type + ".");
            }
        }

        public override void fb(string request, CxL data, bool[] reply)
        {
            // Both branches read the request fields in a fixed order; the signal name and
            // core-dump flag are skipped and only the error message is kept.
            if (request.Equals("exit-status"))
            {
                exitStatus = data.o();
            }
            else
            {
                if (request.Equals("exit-signal"))
                {
                    data.sX();
                    data.L();
                    exitSignalMessage = data.te("UTF-8");
                    data.sX();
                }
                else
                {
                    // This keepalive request gets a negative reply when the session allows it;
                    // every other request is answered positively.
                    if (base.Y.eD() && request.Equals("keepalive@openssh.com"))
                    {
                        reply[0] = false;
                        return;
                    }
                }
            }

            reply[0] = true;
        }
    }
}
