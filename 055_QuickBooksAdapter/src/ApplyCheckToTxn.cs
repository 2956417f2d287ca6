/*
 * Describes the TxnID and Amount pair that applies a check to another transaction, as a nested
 * line item. The constructor builds both fields and records them in apb in TxnID-then-Amount
 * order. The Add and Mod overrides supply the wrapper tags for each request.
 */
using System;
using System.Data.SqlTypes;

using System.Runtime.InteropServices;

namespace QuickBooksAdapter
{
	using Marshal = System.Runtime.InteropServices.Marshal;

	// Sealed, concrete ApplyCheckToTxnAdd / Mod component.
	internal sealed class ApplyCheckToTxn : LineItemBase
	{
		internal StringField TxnId; // TxnID
		internal DollarAmountField Amount; // Amount

		public ApplyCheckToTxn(object owner, string fieldName, string xmlName, int addUsage, int modUsage, int retUsage)
			: base(owner, fieldName, xmlName, addUsage, modUsage, retUsage)
		{
			// TxnID
			this.TxnId = new StringField(this, "", "TxnID", "TxnID", 0, 0, 2);
			// Amount
			this.Amount = new DollarAmountField(this, "", "Amount", "Amount", 1, 1, 2);

			// apc is post-incremented for each entry, so the array must be sized to hold every
			// field added below.
			this.apb = new FieldDescriptor[2];
			this.apb[this.apc++] = this.TxnId;
			this.apb[this.apc++] = Amount;
			// Version info
			this.W("7.0");
			this.c();
		}

		public override string AddOpenTag()
		{
			string tag = "<ApplyCheckToTxnAdd>";
			return tag;
		}

		public override string AddCloseTag()
		{
			string tag = "</ApplyCheckToTxnAdd>";
			return tag;
		}

		public override string ModOpenTag()
		{
			string tag = "<ApplyCheckToTxnMod>";
			return tag;
		}

		public override string ModCloseTag()
		{
			string tag = "</ApplyCheckToTxnMod>";
			return tag;
		}
	}
}
