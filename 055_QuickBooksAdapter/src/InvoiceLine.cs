/*
 * Defines the invoice line, which adds a link-to-transaction reference to the inherited sales line
 * fields. It rebuilds the apb field table so that reference comes last. It sets four element names
 * that match the ones Invoice passes to its InvoiceLines collection.
 */
namespace QuickBooksAdapter
{
	using cBmx;

	internal sealed class InvoiceLine : SalesItemLine
	{
		public InvoiceLine()
		{
			this.g("InvoiceLine", 1, 1, 2);
		}

		/// <summary>
		/// The given value goes to kr and is also stored in base.J; the parameterless constructor
		/// does neither.
		/// </summary>
		public InvoiceLine(string value)
		{
			this.g("InvoiceLine", 1, 1, 2);
			this.kr(value);
			base.J = value;
		}

		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			// Created with a null owner, unlike the fields Invoice builds with itself as owner.
			this.linkToTxn = new LinkToTxnRef(null, "LinkToTxn", "LinkToTxn", 1, 2, 1);
			this.linkToTxn.W("6.0");
			// apc is reset and apb replaced, so the table built by the base call is discarded. The
			// 23 slots match the 23 stores below.
			this.apc = 0;
			this.apb = new FieldDescriptor[23];
			this.apb[this.apc++] = ((LineBase)this).q;
			this.apb[this.apc++] = this.ItemRef;
			this.apb[this.apc++] = this.o;
			this.apb[this.apc++] = this.Description;
			this.apb[this.apc++] = this.apd;
			this.apb[this.apc++] = this.T;
			this.apb[this.apc++] = this.OverrideUOMSetRef;
			this.apb[this.apc++] = this.Rate;
			this.apb[this.apc++] = this.RatePercent;
			this.apb[this.apc++] = this.PriceLevelRef;
			this.apb[this.apc++] = this.ClassRef;
			this.apb[this.apc++] = this.Amount;
			this.apb[this.apc++] = this.LineInventorySiteRef;
			this.apb[this.apc++] = this.InventorySiteLocationRef;
			this.apb[this.apc++] = this.SerialNumber;
			this.apb[this.apc++] = this.api;
			this.apb[this.apc++] = this.ServiceDate;
			this.apb[this.apc++] = this.SalesTaxCodeRef;
			this.apb[this.apc++] = this.IsTaxable;
			this.apb[this.apc++] = this.OverrideItemAccountRef;
			this.apb[this.apc++] = this.Other1;
			this.apb[this.apc++] = this.Other2;
			this.apb[this.apc++] = this.linkToTxn;
			base.l("InvoiceLine");
			this.g("InvoiceLineGroup");
			base.A("InvoiceLineRet");
			((LineBase)this).O("InvoiceLineGroupRet");
		}

		public string GetUnitOfMeasure()
		{
			return this.linkToTxn.GetTxnId();
		}

		public string GetLinkToTxnLabel()
		{
			return this.linkToTxn.GetTxnLineId();
		}

		public void SetLinkToTxnValue(string value)
		{
			this.linkToTxn.SetTxnId(value);
		}

		public void SetLinkToTxnLabel(string value)
		{
			this.linkToTxn.SetTxnLineId(value);
		}

		private LinkToTxnRef linkToTxn;
	}
}
