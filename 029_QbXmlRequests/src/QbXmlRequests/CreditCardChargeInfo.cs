using Microsoft.VisualBasic;

namespace QbXmlRequests {
	// Adds a Credit card charge in QuickBooks.
	// Inputs (from schema):
	//   outputitem [transaction] - The type of item to output. Unless otherwise specified, each output item will be a transaction. Values: transaction, lineitem, expenseitem
	internal class CreditCardChargeInfo : DeleteCreditCardChargeBase, IRequestProcessor {
		#pragma warning disable 168
		public void Execute(RequestContext context) {
			CreditCardChargeDeleter request = new CreditCardChargeDeleter();
			aV(context, request);
			c(context, request);
			U(context, request);
			// FlagHelper.rW is true for an empty value, so writeToFile is true only when the
			// "writetofile" input is set; the else branch then writes the request.
			bool writeToFile = !FlagHelper.rW(context.TF("writetofile"));
			if (!writeToFile) {
				request.Cr();
				h(context, request);
				R(context, request);
			} else {
				// Marks the request as full before Z() produces it, so the written output carries
				// the whole request rather than a sent one.
				request.xp("FullRequest=True");
				SQ(context, request.Z());
			}
		}
		public string GetInfo() {
			InfoBuilder builder = new InfoBuilder();
			builder.MP("<rsb:info             desc='Adds a Credit card charge in QuickBooks.'>");
			builder.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.MP(InfoSections.I);
			builder.MP(InfoSections.O);
			builder.MP(this.b());
			builder.MP(DeleteCreditCardChargeBase.C);
			builder.MP("</rsb:info>");
			string info = builder.ToString();
			return info;
		}
		/// <summary>
		/// Always returns 0; the base class reads this mode.
		/// </summary>
		protected internal override int GetMode() {
			int mode = 0;
			return mode;
		}
		#pragma warning restore 168
	}
}
