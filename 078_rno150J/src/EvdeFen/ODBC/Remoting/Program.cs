using System;
using System.IO;
using System.ServiceProcess;

namespace EvdeFen.ODBC.Remoting
{
  internal static class Program
  {
    /// <summary>
    /// Shown in console output and used as the product name, so changing it changes what users see.
    /// </summary>
    public const string PRODUCT_NAME = "EvdeFen ODBC Remoting";

    #region Variables
    private static string Driver = null;    //ODBC Settings
    private static string DSN = null;       //ODBC Settings     
    private static string PLATFORM = null;  //Installer Settings
    #endregion

    #region Methods

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    /// <param name="args"></param>
    [STAThread]
    public static void Main(string[] args)
    {
      // Parse the arguments once; every later mode check reads this result.
      dvo160b.CommandLine cmd = dvo160b.DaemonCommandLine.Parse(args);
      // A protocol option is honoured before anything else so that both service and console runs
      // pick it up. Because of the else below, giving it together with the tO option suppresses
      // that early exit.
      if (cmd.HasOption(dvo160b.DaemonCommandLine.ProtocolShort))
      {
        string protocol = cmd.GetOptionValue(dvo160b.DaemonCommandLine.ProtocolShort);
        // Only a case-insensitive match with tR switches the protocol; any other value keeps the
        // configured default.
        if (dvo160b.DaemonCommandLine.ProtocolTds.Equals(protocol, StringComparison.InvariantCultureIgnoreCase))
        {
          ODBCRemotingConfig.PROTOCOL_TYPE = rno150J.ProtocolType.THRIFT_BINARY;
        }
      }
      else if (cmd.HasOption(dvo160b.DaemonCommandLine.VersionLong))
      {
        Console.WriteLine(ODBCRemotingConfig.DRIVER_FULL_NAME);
        return;
      }

      //Start the client app if the application is user interactive
      if (Environment.UserInteractive)
      {
        try
        {
          // Console mode reports any failure as its message on the console instead of ending with
          // an unhandled exception.
          StartCLI(cmd, args);
        }
        catch (Exception ex)
        {
          Console.WriteLine(ex.Message);
        }
      }
      else
      {
        try
        {
          // Services start with the system directory as their working directory, so relative paths
          // would resolve there. Reset it to the executable's folder before the service runs.
          Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
          ServiceBase.Run(new rno150J.RemotingService());
        }
        catch (Exception ex)
        {
          // A service has no console, so startup failures go through RemotingLog.D instead.
          rno150J.RemotingLog.D(ex.Message);
        }
      }
    }

    private static void StartCLI(dvo160b.CommandLine cmd, string[] args)
    {
      // The tb option always hands ServiceManager.H a protocol argument. It defaults to tj and becomes tR
      // only when tR is requested explicitly.
      if (cmd.HasOption(dvo160b.DaemonCommandLine.InstallServiceLong))
      {
        string[] aargs = { "-" + dvo160b.DaemonCommandLine.ProtocolShort, dvo160b.DaemonCommandLine.ProtocolMySql };
        if (cmd.HasOption(dvo160b.DaemonCommandLine.ProtocolShort))
        {
          string protocol = cmd.GetOptionValue(dvo160b.DaemonCommandLine.ProtocolShort);

          if (dvo160b.DaemonCommandLine.ProtocolTds.Equals(protocol, StringComparison.InvariantCultureIgnoreCase))
          {
            ODBCRemotingConfig.PROTOCOL_TYPE = rno150J.ProtocolType.THRIFT_BINARY;
            aargs = new string[] { "-" + dvo160b.DaemonCommandLine.ProtocolShort, dvo160b.DaemonCommandLine.ProtocolTds };
          }
        }

        // ServiceManager.H is called first with no arguments and then with the protocol arguments. Keep that
        // order.
        rno150J.ServiceManager.H();
        rno150J.ServiceManager.H(aargs);
      }
      else if (cmd.HasOption(dvo160b.DaemonCommandLine.UninstallServiceLong))
      {
        if (cmd.HasOption(dvo160b.DaemonCommandLine.ProtocolShort))
        {
          string protocol = cmd.GetOptionValue(dvo160b.DaemonCommandLine.ProtocolShort);
          if (dvo160b.DaemonCommandLine.ProtocolTds.Equals(protocol, StringComparison.InvariantCultureIgnoreCase))
          {
            ODBCRemotingConfig.PROTOCOL_TYPE = rno150J.ProtocolType.THRIFT_BINARY;
          }
        }
        rno150J.ServiceManager.H();
      }
      else
      {
        // With no tb or te option, the command is passed to pbM.Q along with the SQL driver name.
        dvo160b.DaemonCommandLine.Start(new dvo160b.Isd(), cmd, ODBCRemotingConfig.SQL_DRIVER_NAME);
      }
    }
    #endregion

  }
}
