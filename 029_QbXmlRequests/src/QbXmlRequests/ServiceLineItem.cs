/*
 * Extends the sales line with rate, rate percent, price level, unit-of-measure set, inventory
 * site, service date, taxable flag and two Other texts. OnInitialize first builds every base field
 * and then adds its own. It also lowers SalesTaxCodeRef's minimum version to 1.0, passes
 * TaxCodeRef to its SetFilterMode and SetOverrideName, and rebuilds Fields with its own entries
 * and order. The rate, rate percent and price level setters clear one another, and
 * BuildFieldContent shortens the output for subtotal items in context 1.
 */
using QbXmlRequests;

namespace QbXmlRequests
{
	internal class ServiceLineItem : SalesLineItem
	{
		protected internal StringField Other1;
		protected internal ReferenceField PriceLevelRef;
		protected internal ReferenceField OverrideUomSetRef;
		protected internal AmountField Rate;
		protected internal RateField RatePercent;
		protected internal BooleanField2 IsTaxable;
		protected internal StringField Other2;
		protected internal DateField ServiceDate;
		protected internal ReferenceField InventorySiteRef;
		/// <summary>
		/// base() runs SalesLineItem's constructor, which already calls Configure with
		/// StandardItem; this call then configures again with Items Undefined. The string
		/// constructor also calls the parameterless base, so SetValue runs once, after the second
		/// Configure.
		/// </summary>
		public ServiceLineItem() : base()
		{
			this.Configure("Items Undefined", 1, 1, 2);
		}

		public ServiceLineItem(string value) : base()
		{
			this.Configure("Items Undefined", 1, 1, 2);
			this.SetValue(value);
			this.fallbackText = value;
		}

		protected internal override void OnInitialize()
		{
			base.OnInitialize();
			this.OverrideUomSetRef = new ReferenceField(null, "", "OverrideUOMSet", "OverrideUOMSetRef", 1, 1, 2);
			this.PriceLevelRef = new ReferenceField(null, "", "PriceLevel", "PriceLevelRef", 1, 1, 2);
			this.InventorySiteRef = new ReferenceField(null, "", "InventorySite", "InventorySiteRef", 1, 1, 2);
			this.IsTaxable = new BooleanField2((object)null, 0, "IsTaxable", "IsTaxable", 1, 1, 2);
			this.Rate = new AmountField((object)null, "", "Rate", "Rate", 1, 1, 2);
			this.RatePercent = new RateField((object)null, "", "RatePercent", "RatePercent", 1, 1, 2);
			this.ServiceDate = new DateField((object)null, "", "ServiceDate", "ServiceDate", 1, 1, 2);
			this.Other1 = new StringField((object)null, "", "Other1", "Other1", 1, 1, 2);
			this.Other2 = new StringField((object)null, "", "Other2", "Other2", 1, 1, 2);
			// SerialNumber and LotNumber are replaced by new objects, so whatever the ones created
			// by the base held is dropped.
			this.SerialNumber = new StringField((object)null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
			this.LotNumber = new StringField((object)null, "", "LotNumber", "LotNumber", 1, 1, 2);
			this.OverrideUomSetRef.SetMinVersion("7.0");
			this.PriceLevelRef.SetMinVersion("4.0");
			this.InventorySiteRef.SetMinVersion("10.0");
			this.IsTaxable.SetMinVersion("4.0");
			this.Other1.SetMinVersion("6.0");
			this.Other2.SetMinVersion("6.0");
			this.SalesTaxCodeRef.SetMinVersion("1.0");
			this.SerialNumber.SetMinVersion("11.0");
			this.LotNumber.SetMinVersion("11.0");
			this.SalesTaxCodeRef.SetFilterMode("TaxCodeRef");
			this.SalesTaxCodeRef.SetOverrideName("TaxCodeRef");
			// Cost, CustomerRef, BillableStatus and LinkToTxn are still created by the base but
			// are left out of these 21 entries. The 21 entries exactly fill the array.
			this.FieldCount = 0;
			this.Fields = new RequestField[21];
			checked
			{
				this.Fields[this.FieldCount++] = this.ValueField2;
				this.Fields[this.FieldCount++] = this.ItemRef;
				this.Fields[this.FieldCount++] = this.ReferenceValue;
				this.Fields[this.FieldCount++] = this.Description;
				this.Fields[this.FieldCount++] = this.ChildList;
				this.Fields[this.FieldCount++] = this.ExtraField;
				this.Fields[this.FieldCount++] = this.OverrideUomSetRef;
				this.Fields[this.FieldCount++] = this.Rate;
				this.Fields[this.FieldCount++] = this.RatePercent;
				this.Fields[this.FieldCount++] = this.PriceLevelRef;
				this.Fields[this.FieldCount++] = this.ClassRef;
				this.Fields[this.FieldCount++] = this.Amount;
				this.Fields[this.FieldCount++] = this.InventorySiteRef;
				this.Fields[this.FieldCount++] = this.SerialNumber;
				this.Fields[this.FieldCount++] = this.LotNumber;
				this.Fields[this.FieldCount++] = this.ServiceDate;
				this.Fields[this.FieldCount++] = this.SalesTaxCodeRef;
				this.Fields[this.FieldCount++] = this.IsTaxable;
				this.Fields[this.FieldCount++] = this.OverrideItemAccountRef;
				this.Fields[this.FieldCount++] = this.Other1;
				this.Fields[this.FieldCount++] = this.Other2;
			}
		}

		/// <summary>
		/// SalesLineItem's method of this name is not virtual, so this one hides it. A call through
		/// a SalesLineItem reference reads ClassRef instead of Rate, and the same holds for the
		/// other same-named members below.
		/// </summary>
		public string IsOwnerSerializable()
		{
			string result = this.Rate.m();
			return result;
		}

		public string MarkValidated()
		{
			string result = this.RatePercent.MarkValidated();
			return result;
		}

		public string BuildBody()
		{
			string result = this.ServiceDate.t();
			return result;
		}

		public string ItemGroupFullName()
		{
			string result = this.Other1.t();
			return result;
		}

		public string AmountText()
		{
			string result = this.Other2.t();
			return result;
		}

		public string MarkDirty()
		{
			string result = this.InventorySiteRef.X();
			return result;
		}

		public string InventorySiteListId()
		{
			string result = this.InventorySiteRef.h();
			return result;
		}

		public string IsOwnerFlagged()
		{
			string result = this.OverrideUomSetRef.X();
			return result;
		}

		public string GetCategory()
		{
			string result = this.OverrideUomSetRef.h();
			return result;
		}

		public void SetServiceDate(string value)
		{
			this.EnsureEditable();
			this.ServiceDate.U(value);
		}

		public void SetOther1(string value)
		{
			this.EnsureEditable();
			this.Other1.U(value);
		}

		public void SetOther2(string value)
		{
			this.EnsureEditable();
			this.Other2.U(value);
		}

		public void SetInventorySiteListId(string value)
		{
			this.EnsureEditable();
			this.InventorySiteRef.i(value);
		}

		public void SetInventorySiteFullName(string value)
		{
			this.EnsureEditable();
			this.InventorySiteRef.X(value);
		}

		/// <summary>
		/// SetTxnType and SetParentPrefix hide the base methods that write ClassRef and
		/// SalesTaxCodeRef; here both write OverrideUomSetRef.
		/// </summary>
		public void SetTxnType(string value)
		{
			this.EnsureEditable();
			this.OverrideUomSetRef.i(value);
		}

		public void SetParentPrefix(string value)
		{
			this.EnsureEditable();
			this.OverrideUomSetRef.X(value);
		}

		/// <summary>
		/// Changes only the default flag, leaving the competing rate and price level fields
		/// untouched.
		/// </summary>
		public void SetRateDefaultSet(bool value)
		{
			this.Rate.SetDefaultSet(value);
		}

		public void SetRatePercentDefaultSet(bool value)
		{
			this.RatePercent.SetDefaultSet(value);
		}

		/// <summary>
		/// Rate, RatePercent and PriceLevelRef are alternatives. For example, a later
		/// SetPriceLevelFullName after SetRate("50") turns off Rate's and RatePercent's default
		/// flags and passes "" to Rate.b and RatePercent.i.
		/// </summary>
		public virtual void SetRate(string value)
		{
			this.EnsureEditable();
			this.Rate.S(value);
			this.RatePercent.SetDefaultSet(false);
			this.RatePercent.i("");
			this.PriceLevelRef.SetDefaultSet(false);
			this.PriceLevelRef.SetValue("");
		}

		public virtual void SetRatePercent(string value)
		{
			this.EnsureEditable();
			// The percentage goes through SetSupportedVersion, the same call SetMinVersion uses
			// for the quantity.
			this.RatePercent.SetSupportedVersion(value);
			this.Rate.SetDefaultSet(false);
			this.Rate.b("");
			this.PriceLevelRef.SetDefaultSet(false);
			this.PriceLevelRef.SetValue("");
		}

		public virtual void SetPriceLevelListId(string value)
		{
			this.EnsureEditable();
			this.PriceLevelRef.i(value);
			this.Rate.SetDefaultSet(false);
			this.Rate.b("");
			this.RatePercent.SetDefaultSet(false);
			this.RatePercent.i("");
		}

		public virtual void SetPriceLevelFullName(string value)
		{
			this.EnsureEditable();
			this.PriceLevelRef.X(value);
			this.Rate.SetDefaultSet(false);
			this.Rate.b("");
			this.RatePercent.SetDefaultSet(false);
			this.RatePercent.i("");
		}

		protected internal override string BuildFieldContent()
		{
			// When currentContext is 1 and StringUtil.Ef(ItemFullName(), "subtotal") is true, only
			// the line id and item reference are built and every other field is left out.
			// Otherwise the base builds the full content.
			bool flag = base.currentContext != 1 || !StringUtil.Ef(this.ItemFullName(), "subtotal");
			string result;
			if (flag)
			{
				result = base.BuildFieldContent();
			}
			else
			{
				result = this.ValueField2.BuildValueFor(base.currentContext) + this.ItemRef.BuildValueFor(base.currentContext);
			}
			return result;
		}
	}
}
