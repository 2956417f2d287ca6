/*
 * Holds static configuration and builds handler chains. The static constructor fills the shared
 * settings object j and the name table t once, before any member of TgW is used. Method u wraps
 * handlers around a connection, each one taking the handler built before it. The innermost UOU
 * gets null and UCg always ends up outermost; the mode only decides whether NEK is added.
 */
using jkriY;
using Qkq;
using reo220Q;
using System;

namespace reo220Q
{
  internal class TgW
  {
    public static NKP<string, Type> t = new NKP<string, Type>();

    public static NKP<string, Type> Y = (NKP<string, Type>) null;

    public static Umd j = new Umd();

    /// <summary>
    /// Each settings entry is stored under a number cast to UmR, and the same values variable is
    /// reused for all three string lists.
    /// </summary>
    static TgW()
    {
      Umd dateSettings = TgW.j;
      int dateFormatsKey = 83;
      // The two patterns differ only in the trailing parenthesised ZZZ part.
      string[] values = new string[2]
      {
        "EEE, dd MMM yyyy HH:mm:ss ZZZZ '('ZZZ')'",
        "EEE, dd MMM yyyy HH:mm:ss ZZZZ"
      };
      dateSettings.c((UmR) dateFormatsKey, values);
      TgW.j.c((UmR) 70, UvY.bml);
      Umd pseudoColumnSettings = TgW.j;
      int pseudoColumnsKey = 86;
      values = new string[18]
      {
        "MaxItems",
        "ItemsPerPage",
        "SearchCriteria",
        "IsHTML",
        "Importance",
        "Priority",
        "Sensitivity",
        "DeliveryNotification",
        "ReadReceipt",
        "ShowLabels",
        "ShowThreadId",
        "ShowMsgId",
        "UIDMode",
        "HasAttachments",
        "DownloadAttachments",
        "AttachmentFolder",
        "EMLFolder",
        "Overwrite"
      };
      pseudoColumnSettings.c((UmR) pseudoColumnsKey, values);
      TgW.j.c((UmR) 91, typeof (TgK));
      Umd functionSettings = TgW.j;
      int functionsKey = 115;
      values = new string[2]{ "COUNT", "CONTAINS" };
      functionSettings.c((UmR) functionsKey, values);
      // Each of the seven entries pairs an upper-case dotted name with the type registered for it.
      TgW.t.w("MELMETRO.EMAILADOOPS.EXECUTEIMAP", typeof (TgO));
      TgW.t.w("MELMETRO.EMAILADOOPS.EXECUTEPOP", typeof (TgE));
      TgW.t.w("MELMETRO.EMAILADOOPS.MAILBOXES", typeof (Tgv));
      TgW.t.w("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof (TgI));
      TgW.t.w("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof (Tgf));
      TgW.t.w("MELMETRO.EMAILADOOPS.SYSTABLES", typeof (Tgx));
      TgW.t.w("MELMETRO.EMAILADOOPS.TESTCONNECTION", typeof (TgY));
    }

    public static gf u(vx connection, UmW mode)
    {
      // Casting both sides to object makes this a reference comparison, so only the instance UmW.k
      // selects the four-level chain; any other mode gives UCg over UKR over UOU.
      if ((object) mode == (object) UmW.k)
      {
        UOU baseHandler = new UOU(connection, (gf) null);
        UKR middleHandler = new UKR(connection, (gf) baseHandler);
        NEK extraHandler = new NEK(connection, (gf) middleHandler);
        return (gf) new UCg(connection, (gf) extraHandler);
      }
      UOU innerHandler = new UOU(connection, (gf) null);
      return (gf) new UCg(connection, (gf) new UKR(connection, (gf) innerHandler));
    }
  }
}
