/*
 * Static setup that runs once in the type initializer: it registers JBT with BT, declares the
 * pseudocolumns on A, maps five keys to their handler types in cok, and registers COUNT.
 */
using System;
namespace reo150d
{
	internal class JBv
	{
		public static bool p = false;
		public static bool Q = false;
		public static string[] O = new string[]
		{
			"COUNT"
		};
		public static string[] J = null;
		public static JPF<string, Type> cok = new JPF<string, Type>();
		public static JPF<string, Type> col = null;
		public static vI A = new vI();
		static JBv()
		{
			BT.pl(new JBT());
			A.O("Pseudocolumns=MaxItems,ItemsPerPage,SearchCriteria,IsHTML,Importance,Priority,Sensitivity,DeliveryNotification,ReadReceipt,ShowLabels,ShowThreadId,ShowMsgId,UIDMode,HasAttachments,DownloadAttachments,AttachmentFolder,EMLFolder,Overwrite");
			JBv.cok.T("MELMETRO.EMAILADOOPS.EMAILADOCORE", typeof(JBr));
			JBv.cok.T("MELMETRO.EMAILADOOPS.MAILBOXES", typeof(JBA));
			JBv.cok.T("MELMETRO.EMAILADOOPS.MAILMESSAGES", typeof(JBF));
			JBv.cok.T("MELMETRO.EMAILADOOPS.SYSTABLECOLUMNS", typeof(JBx));
			JBv.cok.T("MELMETRO.EMAILADOOPS.SYSTABLES", typeof(JBZ));
			// COUNT takes exactly one argument and returns the count attribute that JBF.bI fills
			// in count mode.
			vr.n(new JBB("COUNT", "int", 1, 1));
		}
	}
}
