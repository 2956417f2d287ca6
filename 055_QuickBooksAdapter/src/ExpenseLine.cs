/*
 * Models one expense line as nine field objects built in InitializeFields and registered in Fields
 * in a fixed order. The setters and getters forward to those fields, and reference fields are set
 * either by full name or by list id. A sales tax code is written to both SalesTaxCode and the
 * version-limited TaxCode, and read back from whichever one has a value.
 */
namespace QuickBooksAdapter
{
	using System;
	using System.Runtime.CompilerServices;
	internal sealed class ExpenseLine : LineBase, ICloneable
	{
		internal StringField Memo;
		internal ReferenceField Account;
		internal ReferenceField Customer;
		internal ReferenceField Class;
		internal ReferenceField SalesTaxCode;
		internal ReferenceField TaxCode;
		internal DollarAmountField Amount;
		internal EnumField BillableStatus;
		internal bool IsProcessed = false;

		public ExpenseLine()
		{
			Initialize("ExpenseLine", 1, 1, 2);
			return;
		}

		/// <summary>
		/// Initialize runs before ParseValue so that the fields exist to receive the XML.
		/// </summary>
		public ExpenseLine(string xml)
		{
			Initialize("ExpenseLine", 1, 1, 2);
			ParseValue(xml);
			return;
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the same field objects, and setting a
		/// value on one changes the other.
		/// </summary>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		public override string GetItemName()
		{
			string result = "ExpenseLineRet";
			return result;
		}

		protected internal override void InitializeFields()
		{
			// LineId goes into the base-class slot rather than into a field of this class.
			base.LineId = new StringField((object)null, "", "LineId", "TxnLineID", 2, 0, 0);
			Account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			Amount = new DollarAmountField((object)null, "", "Amount", "Amount", 1, 1, 2);
			Memo = new StringField((object)null, "", "Memo", "Memo", 1, 1, 2);
			Customer = new ReferenceField(null, "", "Customer", "CustomerRef", 1, 1, 2);
			Class = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			SalesTaxCode = new ReferenceField(null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2);
			// BillableStatus takes options 1 to 3 (Billable, NotBillable, HasBeenBilled) and is
			// marked as not set at the start.
			BillableStatus = new EnumField(null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			TaxCode = new ReferenceField(null, "", "TaxCode", "TaxCodeRef", 1, 1, 2);
			BillableStatus.SetMinVersion("2.0");
			// TaxCode is bounded to CA2.0 through CA5.0, while SalesTaxCode needs 6.0.
			TaxCode.SetMinVersion("CA2.0");
			TaxCode.SetMaxVersion("CA5.0");
			SalesTaxCode.SetMinVersion("6.0");
			BillableStatus.SetWasSet(false);
			BillableStatus.SetOption("Billable", 1);
			BillableStatus.SetOption("NotBillable", 2);
			BillableStatus.SetOption("HasBeenBilled", 3);
			Fields = new FieldDescriptor[9];
			FieldCount = 0;
			Fields[FieldCount++] = base.LineId;
			Fields[FieldCount++] = Account;
			Fields[FieldCount++] = Amount;
			Fields[FieldCount++] = Memo;
			Fields[FieldCount++] = Customer;
			Fields[FieldCount++] = Class;
			Fields[FieldCount++] = SalesTaxCode;
			Fields[FieldCount++] = BillableStatus;
			Fields[FieldCount++] = TaxCode;
		}

		/// <summary>
		/// In these pairs, the ...Name methods use the list id and the ...Ref methods use the full
		/// name.
		/// </summary>
		public void SetAccountName(string value)
		{
			Account.SetListId(value);
			return;
		}

		public void SetAccountRef(string value)
		{
			Account.SetFullName(value);
			return;
		}

		public void SetAmount(string value)
		{
			Amount.ParseDollarAmount(value);
			return;
		}

		public void SetMemo(string value)
		{
			Memo.Assign(value);
			return;
		}

		public void SetCustomerName(string value)
		{
			Customer.SetListId(value);
			return;
		}

		public void SetCustomerRef(string value)
		{
			Customer.SetFullName(value);
			return;
		}

		public void SetClassName(string value)
		{
			Class.SetListId(value);
			return;
		}

		public void SetClassRef(string value)
		{
			Class.SetFullName(value);
			return;
		}

		/// <summary>
		/// Writes the same list id to both SalesTaxCode and TaxCode; the matching getter reads it
		/// back from either field.
		/// </summary>
		public void SetSalesTaxCodeName(string value)
		{
			SalesTaxCode.SetListId(value);
			TaxCode.SetListId(value);
			return;
		}

		public void SetSalesTaxCodeRef(string value)
		{
			SalesTaxCode.SetFullName(value);
			TaxCode.SetFullName(value);
			return;
		}

		public void SetBillableStatus(int value)
		{
			BillableStatus.SetValue(value);
			return;
		}

		public string GetAccountName()
		{
			string result = Account.GetListId();
			return result;
		}

		public string GetAccountRef()
		{
			string result = Account.GetFullName();
			return result;
		}

		public string GetAmount()
		{
			string result = Amount.GetText();
			return result;
		}

		public string GetMemo()
		{
			string result = Memo.GetValue();
			return result;
		}

		public string GetCustomerName()
		{
			string result = Customer.GetListId();
			return result;
		}

		public string GetCustomerRef()
		{
			string result = Customer.GetFullName();
			return result;
		}

		public string GetClassName()
		{
			string result = Class.GetListId();
			return result;
		}

		public string GetClassRef()
		{
			string result = Class.GetFullName();
			return result;
		}

		/// <summary>
		/// The cast selects IntField's GetValue, which returns an int, for the enum field.
		/// </summary>
		public int GetBillableStatus()
		{
			int result = ((IntField)BillableStatus).GetValue();
			return result;
		}

		/// <summary>
		/// SalesTaxCode wins when its list id is not empty. For example, an empty SalesTaxCode id
		/// and a TaxCode id of "T1" return "T1". GetListId is called twice when SalesTaxCode wins.
		/// </summary>
		public string GetSalesTaxCodeName()
		{
			string result = SalesTaxCode.GetListId().Length > 0 ? SalesTaxCode.GetListId() : TaxCode.GetListId();
			return result;
		}

		public string GetSalesTaxCodeRef()
		{
			string result = SalesTaxCode.GetFullName().Length > 0 ? SalesTaxCode.GetFullName() : TaxCode.GetFullName();
			return result;
		}
	}
}
