using System;

namespace EvdeFen.ODBC.Remoting
{
  /// <summary>
  /// The QuickBooks Online remoting settings: the driver's names and the protocol the daemon serves.
  /// </summary>
  internal static class ODBCRemotingConfig
  {
    /// <summary>
    /// 1 serves MySQL, any other value TDS. Not readonly: the protocol option changes it at run time.
    /// </summary>
    public static int PROTOCOL_TYPE = 1;

    public static string REMOTING_SERVICE_NAME
    {
      get
      {
        return PROTOCOL_TYPE == 1 ? "EvdeFen QuickBooks Online MySQL Remoting" : "EvdeFen QuickBooks Online TDS Remoting";
      }
    }

    public static readonly string DRIVER_FULL_NAME = "\r\nEvdeFen ODBC Driver for QuickBooks Online\r\nCopyright (c) EvdeFen Software, Inc. - All rights reserved.";
    public static readonly string SQL_DRIVER_NAME = "EvdeFen ODBC Driver For QuickBooks Online";
    public static readonly Type RSB_ODBC_CONNNECTION_BUILDER = typeof(EvdeFen.QuickBooksOnline.Remoting.QuickBooksOnlineConnectionStringBuilder);
  }
}
