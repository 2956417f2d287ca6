/*
 * Holds profile message-set values as text buffers, with getters and setters. It also owns an
 * OfxSgmlWriter that is configured and loaded with the registered tag names when the object is
 * constructed. The constructor fills the shared list of nine message-set names.
 */
using OfxRequests;

namespace OfxRequests
{
	internal sealed class ProfileMessageSet : OfxElementBase, System.ICloneable
	{
		public ProfileMessageSet()
		{
			int index = 0;
			messageSetNames[index++] = "ACCTINFO";
			messageSetNames[index++] = "STMT";
			messageSetNames[index++] = "INTRA";
			messageSetNames[index++] = "CCSTMT";
			messageSetNames[index++] = "LOANSTMT";
			messageSetNames[index++] = "INVSTMT";
			messageSetNames[index++] = "INTER";
			messageSetNames[index++] = "BILLPAY";
			messageSetNames[index++] = "PROF";
			accountInfo.clear();
			statement.clear();
			intra.clear();
			investment.clear();
			billPay.clear();
			// Field initializers have already created the writer, so it can be reset and
			// configured here. RegisterTagNames runs last, after reset, so the registered names
			// stay in the writer's list.
			writer.reset();
			writer.setIsMapped(true);
			writer.setValidate(true);
			writer.setLenient(true);
			writer.RegisterTagNames();
		}

		public string GetAccountInfo()
		{
			string result = accountInfo.toString();
			return result;
		}

		public string GetStatement()
		{
			string result = statement.toString();
			return result;
		}

		public string GetIntra()
		{
			string result = intra.toString();
			return result;
		}

		public string GetInvestment()
		{
			string result = investment.toString();
			return result;
		}

		public void SetIntra(string value)
		{
			this.intra.set(value);
		}

		public void SetInvestment(string value)
		{
			this.investment.set(value);
		}

		public void SetBillPay(string value)
		{
			this.billPay.set(value);
		}

		private TextBuffer accountInfo = new TextBuffer();
		private TextBuffer statement = new TextBuffer();
		private TextBuffer intra = new TextBuffer();
		private TextBuffer investment = new TextBuffer();
		private TextBuffer billPay = new TextBuffer();
		private OfxSgmlWriter writer = new OfxSgmlWriter(null, new object());
		/// <summary>
		/// Static, so every construction rewrites the same nine names.
		/// </summary>
		private static string[] messageSetNames = new string[9];
	}
}
