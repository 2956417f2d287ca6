/*
 * Runs one driver as a service. Ta(bool) reads the port, connection limit, domain and address
 * entries and SSL settings from Dup, pushes each into a DfC instance, sets a 20-minute idle limit
 * and then starts the driver through ff. Tp stops the idle timer and shuts the driver down. The
 * started flag is the state the two share, and TC reports it. Any exception during setup ends in a
 * false return instead of propagating.
 */
using Dfq = dzo150j.Dfq;
using Dtw = dsd750.DTw;
using dti665 = dsd750.DTd;
using Dpk = dsd750.DPk;
using DDQ = dsd750.DDQ;
using Dmq = dsd750.DMq;
using Gxj = dsd750.GXj;
using GNf = dsd750.GNf;
using GjS = dsd750.GjS;
using Gmr = dsd750.Gmr;
using Gaf = dsd750.Gaf;
using Gki = dsd750.Gki;
using Gmj = dsd750.Gmj;
using Dfu = dsd750.Dfu;
using Gaw = dsd750.Gaw;
using Gjq = dsd750.Gjq;
using dto665 = dsd750.DTo;
using Gdk = dsd750.Gdk;
using Dij = dsd750.Dij;
using Gjj = dsd750.Gjj;
using GbB = dsd750.GbB;
using Dgx = dsd750.DGX;
using Dzo = dsd750.Dzo;
using DKv = dsd750.DKv;
using Gjb = dsd750.Gjb;
using Gmg = dsd750.Gmg;
using Gfg = dsd750.Gfg;
using Dcj = dsd750.DCj;
using dsd750;

using System;
using System.Resources;
using System.Windows.Forms;

namespace dzo150j
{
	/// <summary>
	/// Summary description for DfN.
	/// </summary>
	internal sealed class DfN : Dij
	{
        private static object padlock = new object();

        #region Initializers

		/// <summary>
		/// The constructor
		/// </summary>
		public DfN()
		{
		}

		#endregion

		#region Driver and source members

        /// <summary>
        /// Created with the field, so Ta and Tp always act on this one DfC; calling Ta again
        /// reapplies every setting to the same instance.
        /// </summary>
        private Dfq driver = new DfC();

		#endregion

		#region Utility members

        private bool started = false;

        /// <summary>
        /// Returns true unconditionally; unlike the overload below, it configures nothing.
        /// </summary>
        public bool Ta()
        {
            return true;
        }

        public bool TC()
        {
            return this.started;
        }

		#endregion

		/// <summary>
		/// Launches the Remoting Proxy Driver based on the configuration options
		/// </summary>
		/// <param name="silent">Determines if all dialogs are suppressed</param>
		/// <returns>True if the driver was configured successfully, false otherwise</returns>
		public bool Ta(bool silent)
        {
            try
            {
                int port = Dup.E();
                // macPort goes to the driver's A(int), which Dfq hands to the active server as its
                // connection limit.
                int macPort = Dup.o();
                string[] domains = Dup.I();
                bool requireSSL = Dup.h();
                Dpf cert = Dup.k();
                
                this.driver.U(port);
                this.driver.A(macPort);

                if (domains != null)
                {
                    foreach (string domain in domains)
                    {
                        string[] domainIPs;
                        // Dup.r returns the main address for the domain and fills domainIPs with
                        // further ones, and each of those is registered separately through W. A
                        // null array makes the inner foreach throw, which the catch turns into a
                        // false return.
                        string ip = Dup.r(domain, out domainIPs);
                        this.driver.I(domain, ip);
                        foreach (string domainIP in domainIPs)
                        {
                            this.driver.W(domain, domainIP);
                        }
                    }
                }

                // Each Dul entry is forwarded as a name/value pair through the driver's o.
                Dul[] ips = Dup.P();
                if (ips != null)
                {
                    foreach(Dul ip in ips)
                    {
                        this.driver.o(ip.m(), ip.s());
                    }
                }

                // SSL Enablement
                if (requireSSL)
                {
                    // When SSL is required but no certificate is configured, nothing is sent:
                    // neither a certificate nor RequireSSL=false.
                    if (cert != null)
                    {
                        string thumbprint = cert.PP();
                        string storeLocation = Gui.KF(cert.t());
                        string subjectName = cert.y();
                        this.driver.A(1, storeLocation, subjectName, thumbprint);
                    }
                }
                else
                    this.driver.W("RequireSSL=false");

                this.driver.W("EnableGrant=true");
                // Set before ff, so idle tracking is active from the first connection; connections
                // idle for more than 20 minutes are closed.
                this.driver.F(20);
                // Actually start the service
                this.driver.ff();

                // Only reached when every step above has succeeded.
                this.started = true;
                return true;
            }
            catch (Exception e)
            {
                try
                {
                    // Showing the message box can itself throw, so that exception is swallowed and
                    // the failure still returns false.
                    if (!silent)
                        MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                catch (Exception)
                {
                    // even this might no longer work
                }
                return false;
            }
        }

        /// <summary>
        /// Shuts down the Remoting Proxy Driver
        /// </summary>
        public void Tp()
        {
            try
            {
                if (this.driver != null)
                {
                    // F(-1) disposes the idle timer and clears the idle map before the driver is
                    // stopped.
                    this.driver.F(-1);
                    this.driver.m();
                    // If F or m throws, this line is skipped and started stays true, because the
                    // catch does nothing.
                    this.started = false;
                }
            }
            catch
            {
                // nothing to do
            }
        }
	}
}
