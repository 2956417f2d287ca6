/*
 * Holds static setup for the email provider. A static constructor fills the shared option store
 * and maps upper-case operation-name strings to operation and command types. CreateReaderChain
 * builds readers innermost first, with each reader given the previous one as its inner reader. All
 * state lives in public static fields shared by every caller.
 */
using System;
using System.Transactions;
using System.Data.Common;

namespace Ado.Email {
internal class ProviderSetup {
  public static ContextVariableStore<string, Type> TypeByOperationName=new ContextVariableStore<string, Type>();
  public static ContextVariableStore<Type, Type> TypeToTypeMap=new ContextVariableStore<Type, Type>();
  public static ContextVariableStore<string, Type> CachedTypes=null;
  public static ConfigStore Options=new ConfigStore();
  static ProviderSetup() {
    // Eight date patterns go in as one array; they differ in one-digit or two-digit day and in how
    // a second zone value follows.
    Options.n((ConnectionOption)93, (object)new string[] {"ddd, d MMM yyyy HH:mm:ss zzzz", "ddd, d MMM yyyy HH:mm:ss zzzz zzzz", "ddd, d MMM yyyy HH:mm:ss zzzz (zzzz)", "ddd, d MMM yyyy HH:mm:ss zzzz '('zzzz')'", "ddd, dd MMM yyyy HH:mm:ss zzzz", "ddd, dd MMM yyyy HH:mm:ss zzzz (zzzz)", "ddd, dd MMM yyyy HH:mm:ss zzzz zzzz", "ddd, dd MMM yyyy HH:mm:ss zzzz '('zzzz')'"});

    Options.n((ConnectionOption)79, (object)StringSet.cdi);

    Options.n((ConnectionOption)98, (object)new string[] {"MaxItems","ItemsPerPage","SearchCriteria","IsHTML","Importance","Priority","Sensitivity","DeliveryNotification","ReadReceipt","ShowLabels","ShowThreadId","ShowMsgId","UIDMode","HasAttachments","DownloadAttachments","AttachmentFolder","EMLFolder","Overwrite"});

    Options.n((ConnectionOption)103, (object)typeof(ListAttributes));

    Options.n((ConnectionOption)129, (object)new string[] {"COUNT","CONTAINS"});

    Options.n((ConnectionOption)95, (object)false);

    // Keys are exact upper-case strings, so a lookup succeeds only with a name in that same form.
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.EXECUTEIMAP", typeof(ImapExecuteOperation));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.EXECUTEPOP", typeof(PopExecuteOperation));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(MailboxCommand));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(MailMessageCommand));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(ListColumns));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(ListTables));
    TypeByOperationName.S("MELMETRO.EMAILADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
                }

    public static SessionContext CreateReaderChain(ConnectionInfo info, ChainMode mode) {
    if (mode==ChainMode.T) {
// BaseReader gets null as its inner reader, which makes it the end of the chain.
BaseReader baseReader = new BaseReader(info, null);
    BufferedReader bufferedReader = new BufferedReader(info, baseReader);
    // Only this branch adds LoggingReader, between ChainedReader and BufferedReader; the other
    // branch wraps BufferedReader directly.
    LoggingReader loggingReader = new LoggingReader(info, bufferedReader);
    return new ChainedReader(info, loggingReader);
    }
    else {
    BaseReader baseReader = new BaseReader(info, null);
    BufferedReader bufferedReader = new BufferedReader(info, baseReader);
    return new ChainedReader(info, bufferedReader);
    }

    }

    /// <summary>
    /// Each call returns a new mapper, so no mapper state is shared between callers.
    /// </summary>
    public static ConnectionPropertyMapper CreateContext() {
    ConnectionPropertyMapper mapper = new ConnectionPropertyMapper();
    return mapper;
    }
}
}
