/*
 * Static registration for the mail provider: the static constructor registers THR, sets the
 * pseudocolumn list on i, maps five type-name keys to their operation classes, and registers THI
 * as the COUNT function taking exactly one argument.
 */
using System;

namespace reo150Q {
    class THq {
        public static bool g = false;
        public static bool v = false;
        public static string[] D = new string[] { "COUNT" };
        public static string[] E = null;
        public static Tkm<string, Type> r = new Tkm<string, Type>();
        public static Tkm<string, Type> G = null;
        public static Le i = new Le();

        static THq() {
            HR.N(new THR());
            i.F("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite");
            r.N("MELMETRO.EMAILADOOPS.EMAILADOCORE", typeof(THw));
            r.N("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(THf));
            r.N("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(THm));
            r.N("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(THO));
            r.N("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(THA));
            bw.eT(new THI("COUNT", "int", 1, 1));
        }
    }
    /// <summary>
    /// Returns the row's count attribute, which THm.Ox fills in count mode, or "0" when the row has
    /// none; the arguments and values passed to q are ignored.
    /// </summary>
    internal sealed class THI : bp {
        public THI(string name, string dataType, int minArguments, int maxArguments) : base(name, dataType, minArguments, maxArguments) { }
        public override string q(Twg row, ed context, string[] arguments, string[] values) {
            if (Tqg.Tb(row.GetAttr("count"))) {
                return "0";
            }
            return row.GetAttr("count");
        }
        public override bool Wk() {
            return true;
        }
        public override bool Wc() {
            return true;
        }
    }
}
