/*
 * Models one purchase order line. It reuses the fields built by ServiceLineItem and adds a
 * manually-closed state, a manufacturer part number and a received quantity. It then rebuilds
 * Fields as a 19-entry array that fixes the output order. The setters call EnsureEditable before
 * changing a field.
 */
namespace QbXmlRequests
{
	internal sealed class PurchaseOrderLine : ServiceLineItem
	{
		private BooleanField2 manuallyClosed = null;

		private StringField partNumber = null;

		private RateField receivedQuantity = null;

		public PurchaseOrderLine()
		{
			this.Configure("PurchaseOrderLine", 1, 1, 2);
		}

		public PurchaseOrderLine(string xml)
		{
			this.Configure("PurchaseOrderLine", 1, 1, 2);
			this.SetValue(xml);
			// Keeps the raw XML in fallbackText after it has been parsed into fields.
			this.fallbackText = xml;
		}

		protected internal override void OnInitialize()
		{
			// The base fields must exist before the array below refers to them, so
			// base.OnInitialize runs first.
			base.OnInitialize();
			this.manuallyClosed = new BooleanField2(null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
			this.partNumber = new StringField(null, "", "PartNumber", "ManufacturerPartNumber", 1, 1, 2);
			this.receivedQuantity = new RateField(null, "", "ReceivedQuantity", "ReceivedQuantity", 2, 2, 0);
			// The part number carries a 7.0 minimum version.
			this.partNumber.SetMinVersion("7.0");
			// Resetting FieldCount and replacing Fields drops the base layout. The 19 entries
			// below are this line's full field list: partNumber follows the item reference fields,
			// and receivedQuantity and manuallyClosed follow SalesTaxCodeRef.
			this.FieldCount = 0;
			this.Fields = new RequestField[19];
			this.Fields[this.FieldCount++] = this.ValueField2;
			this.Fields[this.FieldCount++] = this.ItemRef;
			this.Fields[this.FieldCount++] = this.ReferenceValue;
			this.Fields[this.FieldCount++] = this.partNumber;
			this.Fields[this.FieldCount++] = this.Description;
			this.Fields[this.FieldCount++] = this.ChildList;
			this.Fields[this.FieldCount++] = this.ExtraField;
			this.Fields[this.FieldCount++] = this.OverrideUomSetRef;
			this.Fields[this.FieldCount++] = this.Rate;
			this.Fields[this.FieldCount++] = this.ClassRef;
			this.Fields[this.FieldCount++] = this.Amount;
			this.Fields[this.FieldCount++] = this.CustomerRef;
			this.Fields[this.FieldCount++] = this.ServiceDate;
			this.Fields[this.FieldCount++] = this.SalesTaxCodeRef;
			this.Fields[this.FieldCount++] = this.receivedQuantity;
			this.Fields[this.FieldCount++] = this.manuallyClosed;
			this.Fields[this.FieldCount++] = this.OverrideItemAccountRef;
			this.Fields[this.FieldCount++] = this.Other1;
			this.Fields[this.FieldCount++] = this.Other2;
		}

		public string GetPartNumber()
		{
			string result = this.partNumber.GetText();
			return result;
		}

		public int GetIsManuallyClosed()
		{
			int result = this.manuallyClosed.GetState();
			return result;
		}

		public string GetReceivedQuantity()
		{
			string result = this.receivedQuantity.GetRateText();
			return result;
		}

		public void SetExtraVersion(string value)
		{
			// Setters check EnsureEditable before writing; this one stores the part number through
			// SetRawText.
			this.EnsureEditable();
			this.partNumber.SetRawText(value);
		}

		public void SetIsManuallyClosed(int value)
		{
			this.EnsureEditable();
			this.manuallyClosed.SetState(value);
		}
	}
}
