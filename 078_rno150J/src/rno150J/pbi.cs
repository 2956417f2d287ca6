/*
 * An IListener that runs the dvo160b daemon with the service's command-line arguments. RO parses
 * the arguments, makes a new Isd if Ma dropped the old one, starts the daemon with the SQL driver
 * name and sets isEnable. Ma stops the Isd and drops it. RZ is always true and MI reports
 * isEnable, which pbD uses to skip a listener that is already running.
 */
namespace rno150J
{
    using System;
    using System.IO.Pipes;
    using System.Windows.Forms;

    internal sealed class pbi : IListener
    {
        // Fields
        private dvo160b.Isd listenerHost = new dvo160b.Isd();
        private bool isEnable = false;
        private string[] commandlineargs = null;

        // Methods
        public pbi(string[] args)
        {
            commandlineargs = args;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool RZ()
        {
            return true;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool MI()
        {
            return isEnable;
        }

        public bool RO(bool silently)
        {
            bool result;
            try
            {
                var args = dvo160b.DaemonCommandLine.Parse(commandlineargs);
                // Ma sets listenerHost to null, so a start after a stop builds a new Isd.
                if (listenerHost == null)
                {
                    listenerHost = new dvo160b.Isd();
                }
                dvo160b.DaemonCommandLine.Start(listenerHost, args, EvdeFen.ODBC.Remoting.ODBCRemotingConfig.SQL_DRIVER_NAME);
                isEnable = true;
                result = true;
            }
            catch (Exception ex)
            {
                // Error reporting sits in its own try, so a failing message box or logger cannot
                // escape; the result is false either way.
                try
                {
                    if (!silently)
                        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    else
                        RemotingLog.j("Listener could not be started.", ex);
                }
                catch (Exception)
                {
                }
                result = false;
            }
            return result;
        }

        public void Ma()
        {

            try
            {
                if (listenerHost != null)
                {
                    // The two calls run in this order. If either throws, isEnable and listenerHost
                    // keep their values and the error is only logged.
                    listenerHost.w(-1);
                    listenerHost.s();
                    isEnable = false;
                    listenerHost = null;
                }
            }
            catch (Exception ex)
            {
                RemotingLog.j("Listener could not be stopped.", ex);
            }
        }

        static object syncRoot = new object();
    }
}
