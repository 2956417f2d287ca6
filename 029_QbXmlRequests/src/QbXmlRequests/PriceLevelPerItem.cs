/*
 * Models one per-item price line. OnInitialize builds five fields into Fields in a fixed order:
 * the item reference, custom price, custom percent, adjustment percent and the adjust-relative-to
 * option. The setters keep CustomPrice and CustomPricePercent mutually exclusive by clearing the
 * other pricing fields. BuildXmlWithSession refuses to emit a line that has neither value.
 */
using System;


namespace QbXmlRequests
{
	internal sealed class PriceLevelPerItem : AddModField, ICloneable
	{
		internal ReferenceField Item;

		internal AmountField CustomPrice;

		internal RateField CustomPricePercent;

		internal RateField AdjustPercentage;

		internal BillableStatusField AdjustRelativeTo;

		public PriceLevelPerItem()
		{
			this.Configure("PriceLevelPerItem", 1, 1, 2);
		}

		public PriceLevelPerItem(string xml)
		{
			this.Configure("PriceLevelPerItem", 1, 1, 2);
			// Parses the incoming XML fragment into the fields; PriceLevelLineList.AddLine creates
			// lines this way.
			this.SetValue(xml);
		}

		public object Clone()
		{
			// MemberwiseClone copies the field references, so the clone and the original point to
			// the same field objects, and a value set through one shows in the other.
			object clone = base.MemberwiseClone();
			return clone;
		}

		public override string OpenTag()
		{
			string result = "<" + this.GetPrefix() + ">";
			return result;
		}

		public override string CloseTag()
		{
			string result = "</" + this.GetPrefix() + ">";
			return result;
		}

		/// <summary>
		/// Modify requests use the same element tag as add requests.
		/// </summary>
		public override string OpenModTag()
		{
			string result = this.OpenTag();
			return result;
		}

		public override string CloseModTag()
		{
			string result = this.CloseTag();
			return result;
		}

		protected internal override void OnInitialize()
		{
			// Fields are built with a null owner; they belong to this line only through the Fields
			// array below.
			this.Item = new ReferenceField(null, "", "Item", "ItemRef", 1, 0, 2);
			this.CustomPrice = new AmountField(null, "", "CustomPrice", "CustomPrice", 1, 1, 2);
			this.CustomPricePercent = new RateField(null, "", "CustomPricePercent", "CustomPricePercent", 1, 1, 2);
			this.AdjustPercentage = new RateField(null, "", "AdjustPercentage", "AdjustPercentage", 2, 1, 1);
			this.AdjustRelativeTo = new BillableStatusField(null, 0, "AdjustRelativeTo", "AdjustRelativeTo", 2, 1, 1, 3);
			// AdjustRelativeTo option indexes: "" 0, "StandardPrice" 1, "Cost" 2,
			// "CurrentCustomPrice" 3.
			this.AdjustRelativeTo.AddOption("", 0);
			this.AdjustRelativeTo.AddOption("StandardPrice", 1);
			this.AdjustRelativeTo.AddOption("Cost", 2);
			this.AdjustRelativeTo.AddOption("CurrentCustomPrice", 3);
			this.FieldCount = 0;
			this.Fields = new RequestField[5];
			this.Fields[this.FieldCount++] = this.Item;
			this.Fields[this.FieldCount++] = this.CustomPrice;
			this.Fields[this.FieldCount++] = this.CustomPricePercent;
			this.Fields[this.FieldCount++] = this.AdjustPercentage;
			this.Fields[this.FieldCount++] = this.AdjustRelativeTo;
		}

		public override string BuildXmlWithSession(object session)
		{
			string xml;
			// Either price field is enough. A line with only CustomPricePercent set passes, while
			// a line with only AdjustPercentage set throws code 201.
			bool hasPrice = this.CustomPrice.HasAnyValue() || this.CustomPricePercent.HasAnyValue();
			if (!hasPrice)
			{
				throw new QbRequestException(201, "You must set either the CustomPrice or CustomPricePercent for each PriceLevel item.");
			}
			xml = base.BuildXmlWithSession(session);
			return xml;
		}

		public string IsOwnerPresent()
		{
			string result = this.Item.GetListId();
			return result;
		}

		public string GetCategory()
		{
			string result = this.Item.GetFullName();
			return result;
		}

		public string GetCustomPrice()
		{
			string result = this.CustomPrice.GetAmountText();
			return result;
		}

		public string IsOwnerEmpty()
		{
			string result = this.CustomPricePercent.GetRateText();
			return result;
		}

		public void SetElementName(string value)
		{
			this.Item.SetFullName(value);
		}

		public void SetItemFullName(string value)
		{
			this.Item.SetListId(value);
		}

		public void SetValueText(string value)
		{
			this.CustomPrice.SetAmount(value);
			// An empty amount clears only CustomPrice. A non-empty amount also wipes the percent
			// and adjustment fields, so only the fixed price remains.
			bool hasValue = value.Length != 0;
			if (hasValue)
			{
				this.AdjustPercentage.SetRateText("");
				this.AdjustRelativeTo.SetIntValue(0);
				this.CustomPricePercent.SetRateText("");
			}
		}

		public void SetCustomPricePercent(string value)
		{
			this.CustomPricePercent.SetRateText(value);
			// Unlike SetValueText, this clears the other pricing fields even when value is empty.
			this.AdjustPercentage.SetRateText("");
			this.AdjustRelativeTo.SetIntValue(0);
			this.CustomPrice.SetAmount("");
		}
	}
}
