/*
 * Describes one item line of a sales-type transaction as a set of typed sub-fields. OnInitialize
 * creates each sub-field with its element and XML names, sets minimum versions for the newer ones,
 * and registers them in Fields. The getters and setters then forward to those sub-fields. Most
 * setters first call EnsureEditable, which throws error 818 when base.HasReferenceValue() is true,
 * so such lines cannot be changed through them.
 */
using System;
using QbXmlRequests;

namespace QbXmlRequests
{
	
	internal class SalesLineItem : AddModField, ICloneable
	{
		protected internal ReferenceField ItemRef;
		protected internal ReferenceField CustomerRef;
		protected internal StringField Description;
		protected internal StringField SerialNumber;
		protected internal StringField LotNumber;
		protected internal ReferenceField ClassRef;
		protected internal ReferenceField SalesTaxCodeRef;
		protected internal AmountField Amount;
		protected internal AmountField Cost;
		protected internal BillableStatusField BillableStatus;
		protected internal ReferenceField OverrideItemAccountRef;
		protected internal LinkToTxn LinkToTxn;
		public SalesLineItem() : base()
		{
			this.Configure("StandardItem", 1, 1, 2);
		}

		/// <summary>
		/// Uses the same Configure call as the parameterless constructor, then loads value through
		/// SetValue and keeps the raw text in fallbackText.
		/// </summary>
		public SalesLineItem(string value) : base()
		{
			this.Configure("StandardItem", 1, 1, 2);
			this.SetValue(value);
			this.fallbackText = value;
		}

		public object Clone()
		{
			// MemberwiseClone is shallow, so the copy shares every sub-field object with the
			// original. A setter that changes a sub-field in place therefore affects both lines.
			Object @object = this.MemberwiseClone();
			return @object;
		}

		protected internal override void OnInitialize()
		{
			// ValueField2 carries TxnLineID, ReferenceValue carries ItemGroupRef, ChildList
			// carries Quantity and ExtraField carries UnitOfMeasure.
			this.ValueField2 = new StringField((object)null, "", "LineId", "TxnLineID", 2, 0, 2);
			this.ItemRef = new ReferenceField(null, "", "Item", "ItemRef", 1, 1, 2);
			this.ReferenceValue = new ReferenceField(null, "", "ItemGroup", "ItemGroupRef", 1, 1, 2);
			this.SerialNumber = new StringField((object)null, "", "SerialNumber", "SerialNumber", 1, 1, 2);
			this.LotNumber = new StringField((object)null, "", "LotNumber", "LotNumber", 1, 1, 2);
			this.Description = new StringField((object)null, "", "Desc", "Desc", 1, 1, 2);
			this.ChildList = new RateField((object)null, "", "Quantity", "Quantity", 1, 1, 2);
			this.ExtraField = new StringField((object)null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			this.Cost = new AmountField((object)null, "", "Cost", "Cost", 1, 1, 2);
			this.Amount = new AmountField((object)null, "", "Amount", "Amount", 1, 1, 2);
			this.CustomerRef = new ReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			this.ClassRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			this.SalesTaxCodeRef = new ReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			this.BillableStatus = new BillableStatusField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			this.OverrideItemAccountRef = new ReferenceField(null, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
			this.LinkToTxn = new LinkToTxn(null, "LinkToTxn", "LinkToTxn", 1, 2, 2);
			this.ExtraField.SetMinVersion("7.0");
			this.SalesTaxCodeRef.SetMinVersion("6.0");
			this.BillableStatus.SetMinVersion("2.0");
			this.OverrideItemAccountRef.SetMinVersion("2.0");
			this.LinkToTxn.SetMinVersion("4.0");
			this.SerialNumber.SetMinVersion("11.0");
			this.LotNumber.SetMinVersion("11.0");
			this.BillableStatus.f(false);
			this.BillableStatus.f("Billable", 1);
			this.BillableStatus.f("NotBillable", 2);
			this.BillableStatus.f("HasBeenBilled", 3);
			// Sixteen fields are registered, exactly filling the array. Registering one more
			// without enlarging the array throws IndexOutOfRangeException. Fields keeps them in
			// the order shown here.
			this.FieldCount = 0;
			this.Fields = new RequestField[16];
			checked
			{
				this.Fields[this.FieldCount++] = this.ValueField2;
				this.Fields[this.FieldCount++] = this.ItemRef;
				this.Fields[this.FieldCount++] = this.ReferenceValue;
				this.Fields[this.FieldCount++] = this.SerialNumber;
				this.Fields[this.FieldCount++] = this.LotNumber;
				this.Fields[this.FieldCount++] = this.Description;
				this.Fields[this.FieldCount++] = this.ChildList;
				this.Fields[this.FieldCount++] = this.ExtraField;
				this.Fields[this.FieldCount++] = this.Cost;
				this.Fields[this.FieldCount++] = this.Amount;
				this.Fields[this.FieldCount++] = this.CustomerRef;
				this.Fields[this.FieldCount++] = this.ClassRef;
				this.Fields[this.FieldCount++] = this.SalesTaxCodeRef;
				this.Fields[this.FieldCount++] = this.BillableStatus;
				this.Fields[this.FieldCount++] = this.OverrideItemAccountRef;
				this.Fields[this.FieldCount++] = this.LinkToTxn;
			}
		}

		public string ItemFullName()
		{
			string result = this.ItemRef.X();
			return result;
		}

		public string ItemListId()
		{
			string result = this.ItemRef.h();
			return result;
		}

		public string GetPrefix()
		{
			string result = this.Description.t();
			return result;
		}

		public string QuantityText()
		{
			string result = this.ChildList.MarkValidated();
			return result;
		}

		public string GetItemName()
		{
			string result = this.ExtraField.t();
			return result;
		}

		/// <summary>
		/// MarkDirty and IsOwnerSerializable read ClassRef. ServiceLineItem hides both with
		/// versions that read InventorySiteRef and Rate.
		/// </summary>
		public string MarkDirty()
		{
			string result = this.ClassRef.X();
			return result;
		}

		public string IsOwnerSerializable()
		{
			string result = this.ClassRef.h();
			return result;
		}

		public string AmountText()
		{
			string result = this.Amount.m();
			return result;
		}

		public string HasReferenceValue()
		{
			string result = this.SalesTaxCodeRef.X();
			return result;
		}

		public string IsOwnerEmpty()
		{
			string result = this.SalesTaxCodeRef.h();
			return result;
		}

		public string IsValidated()
		{
			string result = this.OverrideItemAccountRef.X();
			return result;
		}

		/// <summary>
		/// Reads OverrideItemAccountRef. ServiceLineItem hides it with a version that reads
		/// RatePercent.
		/// </summary>
		public string MarkValidated()
		{
			string result = this.OverrideItemAccountRef.h();
			return result;
		}

		public string ItemGroupFullName()
		{
			string result = this.ReferenceValue.X();
			return result;
		}

		public string ItemGroupListId()
		{
			string result = this.ReferenceValue.h();
			return result;
		}

		public int BillableStatusValue()
		{
			int result = this.BillableStatus.m();
			return result;
		}

		public string CostText()
		{
			string result = this.Cost.m();
			return result;
		}

		public string CustomerListId()
		{
			string result = this.CustomerRef.h();
			return result;
		}

		public string CustomerFullName()
		{
			string result = this.CustomerRef.X();
			return result;
		}

		public string LinkToTxnId()
		{
			string result = this.LinkToTxn.GetTxnId();
			return result;
		}

		public string LinkToTxnType()
		{
			string result = this.LinkToTxn.MarkValidated();
			return result;
		}

		public string SerialNumberText()
		{
			string result = this.SerialNumber.t();
			return result;
		}

		public string LotNumberText()
		{
			string result = this.LotNumber.t();
			return result;
		}

		public void SetElementName(string value)
		{
			this.EnsureEditable();
			this.ItemRef.i(value);
		}

		public void SetFilterMode(string value)
		{
			this.EnsureEditable();
			this.ItemRef.X(value);
		}

		/// <summary>
		/// The Description, quantity, UnitOfMeasure, item group and LinkToTxn setters do not call
		/// EnsureEditable, so they do not throw when HasReferenceValue is true.
		/// </summary>
		public void SetDescription(string value)
		{
			this.Description.U(value);
		}

		/// <summary>
		/// Sets the Quantity field held in ChildList through its SetSupportedVersion.
		/// </summary>
		public void SetMinVersion(string value)
		{
			this.ChildList.SetSupportedVersion(value);
		}

		public void SetUnitOfMeasure(string value)
		{
			this.ExtraField.U(value);
		}

		public void SetExtraVersion(string value)
		{
			this.EnsureEditable();
			this.ClassRef.i(value);
		}

		public void SetTxnType(string value)
		{
			this.EnsureEditable();
			this.ClassRef.X(value);
		}

		public void SetAmount(string value)
		{
			this.EnsureEditable();
			this.Amount.S(value);
		}

		public void SetSalesTaxCodeListId(string value)
		{
			this.EnsureEditable();
			this.SalesTaxCodeRef.i(value);
		}

		public void SetParentPrefix(string value)
		{
			this.EnsureEditable();
			this.SalesTaxCodeRef.X(value);
		}

		public void SetOverrideItemAccountListId(string value)
		{
			this.EnsureEditable();
			this.OverrideItemAccountRef.i(value);
		}

		public void SetOverrideItemAccountFullName(string value)
		{
			this.EnsureEditable();
			this.OverrideItemAccountRef.X(value);
		}

		public void SetItemGroupListId(string value)
		{
			this.ReferenceValue.i(value);
		}

		public void SetItemGroupFullName(string value)
		{
			this.ReferenceValue.X(value);
		}

		public void SetBillableStatus(int value)
		{
			this.EnsureEditable();
			this.BillableStatus.Iz(value);
		}

		public void SetCost(string value)
		{
			this.EnsureEditable();
			this.Cost.S(value);
		}

		public void SetCustomerFullName(string value)
		{
			this.EnsureEditable();
			this.CustomerRef.X(value);
		}

		public void SetCustomerListId(string value)
		{
			this.EnsureEditable();
			this.CustomerRef.i(value);
		}

		public void SetLinkToTxnId(string value)
		{
			this.LinkToTxn.SetTxnId(value);
		}

		public void SetLinkToTxnLineId(string value)
		{
			this.LinkToTxn.SetTxnLineId(value);
		}

		/// <summary>
		/// SerialNumber and LotNumber are handled as alternatives. Setting one turns off the
		/// other's default flag and passes it an empty string before storing the new value.
		/// </summary>
		public void SetSerialNumber(string value)
		{
			this.EnsureEditable();
			this.LotNumber.SetDefaultSet(false);
			this.LotNumber.IK("");
			this.SerialNumber.U(value);
		}

		public void SetLotNumber(string value)
		{
			this.EnsureEditable();
			this.SerialNumber.SetDefaultSet(false);
			this.SerialNumber.IK("");
			this.LotNumber.U(value);
		}

		/// <summary>
		/// Guards the setters that change item, class, amount, tax code, account, customer, cost,
		/// billable status, serial and lot values.
		/// </summary>
		protected internal void EnsureEditable()
		{
			bool flag = base.HasReferenceValue();
			if (flag)
			{
				throw new QbRequestException(818, "You must use the LineItemGroups component to edit group lines.");
			}
		}
	}
}
