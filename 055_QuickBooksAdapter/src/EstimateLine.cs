/*
 * Extends the sales line for estimates with markup rate and markup percent fields. It keeps the
 * rate, percent, markup and price level choices apart: each setter first calls EnsureNotInGroup,
 * stores its value and clears the competing fields.
 */
namespace QuickBooksAdapter
{
	using System;

	using System.Runtime.CompilerServices;
    internal sealed class EstimateLine : SalesItemLine, ICloneable
	{
		private DollarAmountField markupRate;
		private DecimalField markupRatePercent;

		public EstimateLine()
		{
			Initialize("Items Undefined", 1, 1, 2);
			return;
		}

		/// <summary>
		/// The fields are initialized before the XML is parsed into them, and the raw XML is then
		/// kept in SourceXml.
		/// </summary>
		public EstimateLine(string xml)
		{
			Initialize("Items Undefined", 1, 1, 2);
			ParseValue(xml);
			SourceXml = xml;
			return;
		}

		/// <summary>
		/// The base fields must exist first because the 19-slot table below reuses them. FieldCount
		/// restarts at 0 and ends at 19, the size of the array.
		/// </summary>
		protected internal override void InitializeFields()
		{
			base.InitializeFields();
			markupRate = new DollarAmountField((object)null, "", "MarkupRate", "MarkupRate", 1, 1, 2);
			markupRatePercent = new DecimalField((object)null, "", "MarkupRatePercent", "MarkupRatePercent", 1, 1, 2);
			PriceLevelRef.SetMinVersion("7.0");
			FieldCount = 0;
			Fields = new FieldDescriptor[19];
			Fields[FieldCount++] = LineId;
			Fields[FieldCount++] = ItemRef;
			Fields[FieldCount++] = base.ItemInfo;
			Fields[FieldCount++] = Description;
			Fields[FieldCount++] = Quantity;
			Fields[FieldCount++] = UnitOfMeasure;
			Fields[FieldCount++] = OverrideUOMSetRef;
			Fields[FieldCount++] = Rate;
			Fields[FieldCount++] = RatePercent;
			Fields[FieldCount++] = ClassRef;
			Fields[FieldCount++] = Amount;
			Fields[FieldCount++] = LineInventorySiteRef;
			Fields[FieldCount++] = SalesTaxCodeRef;
			Fields[FieldCount++] = markupRate;
			Fields[FieldCount++] = markupRatePercent;
			Fields[FieldCount++] = PriceLevelRef;
			Fields[FieldCount++] = OverrideItemAccountRef;
			Fields[FieldCount++] = Other1;
			Fields[FieldCount++] = Other2;
		}

		/// <summary>
		/// Returns the markup rate text; GetDescription returns the markup percent value.
		/// </summary>
		public string GetItemRefId()
		{
			string result = markupRate.GetText();
			return result;
		}

		public string GetDescription()
		{
			string result = markupRatePercent.GetValue();
			return result;
		}

		/// <summary>
		/// Setting Rate clears RatePercent, and SetRatePercent clears Rate in turn.
		/// </summary>
		public override void SetRate(string value)
		{
			EnsureNotInGroup();
			Rate.ParseDollarAmount(value);
			RatePercent.SetValue("");
			return;
		}

		public override void SetRatePercent(string value)
		{
			EnsureNotInGroup();
			RatePercent.Assign(value);
			Rate.AssignValue("");
			return;
		}

		/// <summary>
		/// The markup setters also clear the price level reference.
		/// </summary>
		public void SetMarkupRate(string value)
		{
			EnsureNotInGroup();
			markupRate.ParseDollarAmount(value);
			markupRatePercent.SetValue("");
			PriceLevelRef.ParseValue("");
			return;
		}

		public void SetMarkupRatePercent(string value)
		{
			EnsureNotInGroup();
			markupRatePercent.Assign(value);
			markupRate.AssignValue("");
			PriceLevelRef.ParseValue("");
			return;
		}

		/// <summary>
		/// SetAmount and SetAmountPercent set the price level's full name or list id, blank the
		/// other part and clear both markup fields.
		/// </summary>
		public override void SetAmount(string value)
		{
			EnsureNotInGroup();
			PriceLevelRef.SetFullName(value);
			PriceLevelRef.SetListId("");
			markupRate.AssignValue("");
			markupRatePercent.SetValue("");
			return;
		}

		public override void SetAmountPercent(string value)
		{
			EnsureNotInGroup();
			PriceLevelRef.SetListId(value);
			PriceLevelRef.SetFullName("");
			markupRate.AssignValue("");
			markupRatePercent.SetValue("");
			return;
		}
	}
}
