using System;

namespace fpp240k
{
    /// <summary>
    /// Connection that, once the base login is done, checks whether the server is a primary or a
    /// hot standby and rejects it when it does not match the requested target type.
    /// </summary>
    internal sealed class PgConnection : NBq
    {
        private enum TargetServerType
        {
            ANY,
            PRIMARY,
            SECONDARY,
            PREFER_PRIMARY,
            PREFER_SECONDARY
        }

        private NBy destination;
        private bool isHotStandby = false;
        private bool serverTypeKnown = false;

        internal PgConnection(ce owner, int index, NBs settings, NBy destination) : base(owner, index, settings)
        {
            this.destination = destination;
        }

        private void DetectServerType()
        {
            Xc result = null;
            try
            {
                // Asks the server directly. Only reached when the login did not already report
                // in_hot_standby through a parameter status message.
                result = this.bC("SELECT pg_is_in_recovery()");
                if (!result.vr())
                {
                    throw new Exception("Type of server not recognized.");
                }

                // The value is parsed as a boolean that defaults to false, so an unreadable reply
                // counts as a primary.
                this.isHotStandby = vG.YK((string)result.sa(0, 16), false);
                this.serverTypeKnown = true;
                // Stores the inverted flag under "in_hot_standby" in the settings: "f" when the
                // server is a standby and "t" when it is not.
                this.Sx().le("in_hot_standby", this.isHotStandby ? "f" : "t");
            }
            catch (Exception)
            {
                if (result != null)
                {
                    result.vQ();
                }
                // On any failure the result is released and the connection is closed before the
                // exception is rethrown, so no half-checked connection stays open.
                this.u(true);
                throw;
            }
        }

        /// <summary>
        /// This method always throws. A mismatch raises NBu, and a match, or ANY, raises NBc. The
        /// boolean passed to NBu is true for strict targets and false for the prefer variants.
        /// </summary>
        private void CheckServerType(TargetServerType targetServerType)
        {
            if (targetServerType == TargetServerType.ANY)
            {
                throw new NBc(this);
            }

            // The server type may already be known from a parameter status message during login.
            // In that case the extra query is skipped.
            if (!this.serverTypeKnown)
            {
                DetectServerType();
            }

            switch (targetServerType)
            {
                case TargetServerType.PRIMARY:
                    if (this.isHotStandby)
                        throw new NBu("Primary server not found among listed ones.", true, this);
                    break;
                case TargetServerType.SECONDARY:
                    if (!this.isHotStandby)
                        throw new NBu("Secondary server not found among listed ones.", true, this);
                    break;
                case TargetServerType.PREFER_PRIMARY:
                    if (this.isHotStandby)
                        throw new NBu("Preferred primary or secondary server not found or inactive.", false, this);
                    break;
                case TargetServerType.PREFER_SECONDARY:
                    if (!this.isHotStandby)
                        throw new NBu("Preferred secondary or primary server not found or inactive.", false, this);
                    break;
            }

            throw new NBc(this);
        }

        private string GetHost()
        {
            string host = destination.p();
            return host;
        }

        private int GetPort()
        {
            int port = destination.O();
            return port;
        }

        /// <summary>
        /// Catches the in_hot_standby parameter status so the server type is known without a query.
        /// All other parameters go to the base handling.
        /// </summary>
        protected internal override void PG(string name, string value)
        {
            if (Npe.O(name, "in_hot_standby"))
            {
                this.isHotStandby = vG.YK(value, false);
                this.serverTypeKnown = true;
            }
            else
            {
                base.PG(name, value);
            }
        }

        protected internal override void rk()
        {
            // The host and port must be set before base.rk() runs, because that call uses them to
            // open the connection.
            bp(this.GetHost());
            bI(GetPort());

            TargetServerType targetServerType = TargetServerType.ANY;
            string text = Sx().Mo("targetServerType");
            // When targetServerType is missing, no check happens. An unrecognised value stays ANY,
            // and CheckServerType then throws NBc.
            bool hasTargetServerType = !vG.nv(text);
            if (hasTargetServerType)
            {
                // The "master" and "slave" spellings are accepted as aliases of "primary" and
                // "secondary". Matching goes through vG.Yo.
                if (vG.Yo(text, "primary") || vG.Yo(text, "master"))
                {
                    targetServerType = TargetServerType.PRIMARY;
                }
                else if (vG.Yo(text, "secondary") || vG.Yo(text, "slave"))
                {
                    targetServerType = TargetServerType.SECONDARY;
                }
                else if (vG.Yo(text, "preferPrimary") || vG.Yo(text, "preferMaster"))
                {
                    targetServerType = TargetServerType.PREFER_PRIMARY;
                }
                else if (vG.Yo(text, "preferSecondary") || vG.Yo(text, "preferSlave"))
                {
                    targetServerType = TargetServerType.PREFER_SECONDARY;
                }
            }

            base.rk();
            // The check runs only when C() is 0 or 3 after the base connect.
            if (hasTargetServerType && (C() == 0 || C() == 3))
            {
                CheckServerType(targetServerType);
            }
        }
    }
}
