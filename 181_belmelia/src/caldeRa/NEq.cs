/*
 * Holds static setup for the operations. B maps upper-case operation names to handler types and is
 * filled once by the static constructor. a holds default properties that A() fills; NEW also uses
 * A() for its msgraph property set. c() builds a chain of stages in which each stage receives the
 * one built before it, and the chain's last stage is returned.
 */
using System;
using MelmeTro;
using EvdeFen;
using EvdeFen.ODBC;
using DT = System.Data;
using System.Data.SqlTypes;


namespace caldeRa {
  internal class NEq {

    /// <summary>
    /// Keys are the full dotted operation names, covering Exchange, core and Outlook operations.
    /// </summary>
    public static RGT<String, System.Type> B = new RGT<String, System.Type>();

    public static RGT<String, System.Type> d = null;
    public static kUj a = new kUj();

    /// <summary>
    /// In mode kUa.i the chain includes RPx and, when the schema is msgraph, gains a final NLU
    /// stage. Every other mode builds the four-stage chain without RPx.
    /// </summary>
    public static CT c(YY context, kUa mode) {
      if (mode == kUa.i) {
        kGh stage1 = new kGh(context, null);
        kGI stage2 = new kGI(context, stage1);
        RPx stage3 = new RPx(context, stage2);
        ksR stage4 = new ksR(context, stage3);
        FI stage5 = new FI(context, stage4);

        if (MF.OW(context.OC("schema"), "msgraph")) {
           NLU stage6 = new NLU(context, stage5);
           return stage6;
        }

        return stage5;
      } else {
        kGh stage1 = new kGh(context, null);
        kGI stage2 = new kGI(context, stage1);
        ksR stage3 = new ksR(context, stage2);
        FI stage4 = new FI(context, stage3);
        return stage4;
      }
    }

    /// <summary>
    /// Runs once, before the first use of any static member, so a and B are filled before c() or
    /// A() callers read them.
    /// </summary>
    static NEq() {
      A(a);
      B.N("MELMETRO.EXCHANGEADOOPS.SELECT", typeof(NYh));
      B.N("MELMETRO.EXCHANGEADOOPS.ADD", typeof(NYa));
      B.N("MELMETRO.EXCHANGEADOOPS.UPDATE", typeof(NYZ));
      B.N("MELMETRO.EXCHANGEADOOPS.DELETE", typeof(NYV));
      B.N("MELMETRO.EXCHANGEADOOPS.INSERTUPDATEATTENDEES", typeof(NYd));
      B.N("MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION", typeof(NYI));
      B.N("MELMETRO.EXCHANGEADOOPS.TESTCONNECTION", typeof(NYO));

      B.N("MELMETRO.COREOPS.CREATESCHEMA", typeof(hq));

      B.N("MELMETRO.OUTLOOKADOOPS.EXECUTESEARCH", typeof(NLG));
      B.N("MELMETRO.OUTLOOKADOOPS.EXECUTEINSERT", typeof(NLM));
      B.N("MELMETRO.OUTLOOKADOOPS.EXECUTEUPDATE", typeof(NLT));
      B.N("MELMETRO.OUTLOOKADOOPS.EXECUTEDELETE", typeof(NLq));
      B.N("MELMETRO.OUTLOOKADOOPS.LISTTABLES", typeof(NLb));
      B.N("MELMETRO.OUTLOOKADOOPS.LISTCOLUMNS", typeof(NLa));
      B.N("MELMETRO.OUTLOOKADOOPS.LISTVIEWS", typeof(NLV));
      B.N("MELMETRO.OUTLOOKADOOPS.TESTCONNECTION", typeof(NEx));
      B.N("MELMETRO.OUTLOOKADOOPS.EXECUTEOPERATION", typeof(NLC));
    }

    public static void A(kUj props) {
      props.d(kUI.br, new[] {"Tables", "Views", "Columns"});
      props.d(kUI.D, true);
      props.d(kUI.cB, true);
      props.d(kUI.bY, "*");
      props.d(kUI.bK, typeof(NEW));
      props.d(kUI.bL, new[] {"UserId", "GroupId", "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl", "ImpersonationUser", "ImpersonationType", "SendMeetingInvitations", "ParentFolderName"});
    }
  
  }
}
