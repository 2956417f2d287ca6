/*
 * Extends the sales item line with an invoiced amount and a manually-closed flag, and replaces the
 * base field table with a 26-entry one in a fixed order. When built from XML, the line parses the
 * text and also keeps the raw XML on the line.
 */
#region


#endregion
namespace QuickBooksAdapter {
	internal sealed class ReceivedItemLine : SalesItemLine {

		private TriStateField isManuallyClosed;
		private DollarAmountField invoicedAmount;

		public ReceivedItemLine()
			: base() {
			this.g("Items Undefined", 1, 1, 2);
		}

		public ReceivedItemLine(string xml)
			: base() {
			this.g("Items Undefined", 1, 1, 2);
			this.kr(xml);
			((LineAggregate)this).J = xml;
		}

		public override string GetLineTagName() {
			string tag = base.GetLineTagName();
			// Falls back to ItemLineMod only when the base returns null; an empty string is passed
			// through as is.
			string result = ((tag == null) ? "ItemLineMod" : tag);
			return result;
		}

		internal override string GetLineType() {
			((FieldDescriptor)this).K = 1;
			string result = base.GetLineType();
			return result;
		}

		protected internal override void InitializeFields() {
			// Base initialisation runs first so the inherited fields exist. apb is then given a
			// new array here, replacing whatever the base put in it.
			base.InitializeFields();
			isManuallyClosed = new TriStateField((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
			invoicedAmount = new DollarAmountField((object)null, "", "InvoicedAmount", "Invoiced", 2, 2, 0);
			apc = 0;
			apb = new FieldDescriptor[26];
			apb[apc++] = ((LineBase)this).q;
			apb[apc++] = ((ItemLine)this).ItemRef;
			apb[apc++] = o;
			apb[apc++] = ((ItemLine)this).Description;
			apb[apc++] = apd;
			apb[apc++] = T;
			apb[apc++] = this.OverrideUOMSetRef;
			apb[apc++] = this.Rate;
			apb[apc++] = base.RatePercent;
			apb[apc++] = base.PriceLevelRef;
			apb[apc++] = Cost;
			apb[apc++] = CustomerRef;
			apb[apc++] = ClassRef;
			apb[apc++] = this.Amount;
			apb[apc++] = this.ServiceDate;
			apb[apc++] = SalesTaxCodeRef;
			apb[apc++] = base.BillableStatus;
			apb[apc++] = this.OverrideItemAccountRef;
			apb[apc++] = Other1;
			apb[apc++] = this.Other2;
			// The invoiced amount sits at slot 20 and the manually-closed flag comes last at 25,
			// giving 26 entries.
			apb[apc++] = invoicedAmount;
			apb[apc++] = this.InventorySiteRef;
			apb[apc++] = this.InventorySiteLocationRef;
			apb[apc++] = this.SerialNumber;
			apb[apc++] = this.api;
			apb[apc++] = isManuallyClosed;
			return;
		}

		public string GetInvoicedAmount() {
			string value = invoicedAmount.GetText();
			return value;
		}

		public int GetInventorySiteRefId() {
			// Returns the state of the manually-closed flag, not a site reference.
			int value = isManuallyClosed.GetState();
			return value;
		}

		public void SetIsManuallyClosed(int value) {
			isManuallyClosed.SetState(value);
			return;
		}
	}
}
