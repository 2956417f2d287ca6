using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// ODBC data connection implementation class.
    /// </summary>
    internal class ltF : De
    {
        
        /// <summary>
        /// Created once per provider initialization; every request override below routes through
        /// this one instance, so calling a request override before initialization has set it fails
        /// on a null reference.
        /// </summary>
        private ltI connection;
        
        private NhB provider;
        
        private bool connected;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public ltF() : 
                base()
        {
        }

        /// <summary>
        /// Called internally to initialize the provider.
        /// </summary>
        /// <param name="wrapper">Provider Internal</param>
        protected internal override Dg UL(NhB wrapper)
        {
            // Any failure while building the connection is swallowed, so base initialization still
            // runs and the provider stays usable with default capability flags.
            try
            {
                provider = wrapper;
                connection = new ltI(wrapper, NeV.mR);
                connection.m(Pg.Z(beb, provider.f()));
                connection.s(Pg.c(beb, null, null, provider.f(), true, true));
                // When this check succeeds, every capability flag below is switched off together;
                // leaving one set would advertise a feature the connection was just told not to
                // offer.
                if (connection.J())
                {
                    bdt = false;
                    bds = false;
                    x = false;
                    b = false;
                    S = false;
                    d = false;
                    this.h = false;
                    g = false;
                    q = false;
                    v = false;
                    bdu = false;
                }
                else
                {
                    // Runs only when the check fails, letting the connection finish its own setup.
                    connection.P();
                }
            }
            catch (System.Exception)
            {
            }
            // Base initialization always runs last, after the connection exists, whether or not
            // setup threw.
            return base.UL(wrapper);
        }
        
        /// <summary>
        /// Called internally to send query requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean UI(NtV req)
        {
            System.Boolean result = false;
            try
            {
                result = connection.t(req, provider);
            }
            catch (WP)
            {
                // A WP raised by the query is handed to the request's error path and the method
                // returns false; any other exception type propagates.
                this.s(req);
            }
            return result;
        }
        
        /// <summary>
        /// Called internally to send command requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean UN(Nhg req)
        {
            System.Boolean result = false;
            try
            {
                // The command is executed from the provider's current request, not from the passed
                // argument.
                result = connection.o(provider.HH());
            }
            catch (WP)
            {
                this.s(provider.HH());
            }
            return result;
        }
        
        /// <summary>
        /// Called internally to send connection requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean UF(NtA req)
        {
            // Reset first so a failed or throwing connect leaves the object marked disconnected.
            this.connected = false;
            try
            {
                this.connected = connection.n(req);
            }
            catch (System.Exception)
            {
            }
            return this.connected;
        }
        
        /// <summary>
        /// Called internally to send disconnection requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean Uc(NtA req)
        {
            System.Boolean result = false;
            try
            {
                try
                {
                    // A throwing disconnect marks the connection closed so the finally block can
                    // report it.
                    result = connection.P(provider.C());
                }
                catch (System.Exception)
                {
                    this.connected = false;
                }
            }
            finally
            {
                // Error is reported only when the connection is down and the provider still holds
                // a value from jM; otherwise the disconnect result stands.
                if (!(this.connected || provider.jM() == null))
                {
                    result = false;
                    this.s(req);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Called internally to send test connection requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean Ub(NtA req)
        {
            try
            {
                // A zero result from t(0) short-circuits the test as successful without calling
                // the base; any exception falls back to the base test.
                if (req.HA().t(0) == 0)
                {
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            return base.Ub(req);
        }
        
        /// <summary>
        /// Called internally to send stored procedure requests to the remote resource.
        /// </summary>
        /// <param name="req">Provider Internal</param>
        protected internal override System.Boolean US(NtS req)
        {
            System.Boolean result = false;
            try
            {
                // Both calls must succeed; && skips the second call when the first returns false.
                result = connection.E(((NtA)(req)), new UxQ()) && connection.E();
            }
            catch (System.Exception)
            {
                this.s(req);
            }
            return result;
        }
    }
}
