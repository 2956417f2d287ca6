using System;
using System.Collections.Generic;
using System.Security;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.ODBCm;
using EvdeFen.ODBCm.Email;

namespace EvdeFen.ODBCm.Email
{
  class EmailADOOps
  {
    public static Dictionary<string, Type> mapping = new Dictionary<string, Type>();

    public static Dictionary<Type, Type> Proxymapping = new Dictionary<Type, Type>();
    public static Dictionary<string, Type> connectionPools = null;
    public static CTypeConversions typeConvertor = new CTypeConversions();
    static EmailADOOps()
    {
      #region TypeConversions
      typeConvertor.Set(TypeConversionOption.DateFormats, new string[] { "ddd, d MMM yyyy HH:mm:ss zzzz",
        "ddd, d MMM yyyy HH:mm:ss zzzz zzzz",
        "ddd, d MMM yyyy HH:mm:ss zzzz (zzzz)",
        "ddd, d MMM yyyy HH:mm:ss zzzz '('zzzz')'",
        "ddd, dd MMM yyyy HH:mm:ss zzzz",
        "ddd, dd MMM yyyy HH:mm:ss zzzz (zzzz)",
        "ddd, dd MMM yyyy HH:mm:ss zzzz zzzz",
        "ddd, dd MMM yyyy HH:mm:ss zzzz '('zzzz')'"
      });
      typeConvertor.Set(TypeConversionOption.ProviderInfo, ProviderDefaults.Email);
      typeConvertor.Set(TypeConversionOption.PseudoColumns, new string[] { "MaxItems", "ItemsPerPage", "SearchCriteria", "IsHTML", "Importance", "Priority", "Sensitivity", "DeliveryNotification", "ReadReceipt", "ShowLabels", "ShowThreadId", "ShowMsgId", "UIDMode", "HasAttachments", "DownloadAttachments", "AttachmentFolder", "EMLFolder", "Overwrite" });
      typeConvertor.Set(TypeConversionOption.OperationsType, typeof(EmailADOOps_Operations));
      typeConvertor.Set(TypeConversionOption.SupportedFunctions, new string[] { "COUNT", "CONTAINS" });
      typeConvertor.Set(TypeConversionOption.IsCaseSensitive, false);
      #endregion

      #region TableMapping
#if !EXCLUDE_IMAP
      mapping.Add("MELMETRO.EMAILADOOPS.EXECUTEIMAP", typeof(EmailADOOps_ExecuteIMAP));
#endif
#if !EXCLUDE_POP
      mapping.Add("MELMETRO.EMAILADOOPS.EXECUTEPOP", typeof(EmailADOOps_ExecutePOP));
#endif
#if !EXCLUDE_IMAP
      mapping.Add("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(EmailADOOps_MailBoxes));
#endif
#if !EXCLUDE_IMAP
      mapping.Add("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(EmailADOOps_MailMessages));
#endif
#if !EXCLUDE_SYS
      
      mapping.Add("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(EmailADOOps_SYSTableColumns));
      mapping.Add("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(EmailADOOps_SYSTables));
#endif

#if !EXCLUDE_IMAP
      mapping.Add("MELMETRO.EMAILADOOPS.EXECUTEOPERATION", typeof(EmailADOOps_ExecuteOperation));
#endif
      #endregion // TableMapping
    }

    public static IRSSBUSConnection getConnection(BaseConnection conn, ConnectionMode mode)
    {
      if (mode == ConnectionMode.Network)
      {
        return new MELMETROConnection(conn, new CNetworkLayer(conn, new CRSSBUSConnection(conn, new CWorkQueueBasedResponsePackager(conn, null))));
      }
      return new MELMETROConnection(conn, new CRSSBUSConnection(conn, new CWorkQueueBasedResponsePackager(conn, null)));
    }

    public static CPropertyAccess createPropertyAccess()
    {
      return new CPropertyAccess();
    }
  }
}
