/*
 * Models a statement charge transaction as a set of typed field descriptors owned by this record.
 * The constructor attaches a ChargeRecord as the callback when one is given, and OnReset then
 * builds every field and lists them in Fields in a fixed order. The public getters and setters
 * only forward to those fields, and several carry names unrelated to the field they touch, so the
 * method body is the guide. Version gates reject QBXMLVersion below 2.0 for any use and below 3.0
 * for modifications.
 */
using System.ComponentModel;
using System.Data;
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
	internal sealed class StatementCharge : TransactionRecord
	{
		internal override int GetFirstLineIndex()
		{
			int result = -1;
			return result;
		}

		internal override int GetSecondLineIndex()
		{
			int result = -1;
			return result;
		}

		internal override string EntityTag()
		{
			string result = "Charge";
			return result;
		}

		/// <summary>
		/// The callback is set only when record is a ChargeRecord; any other object, including
		/// null, leaves it unset. OnReset runs before IsSslEnabled(false), so the fields already
		/// exist when that call is made.
		/// </summary>
		public StatementCharge(object record, object owner) : base(owner)
		{
			bool flag = record is ChargeRecord;
			if (flag) {
				this.Callback = (ChargeRecord)record;
			}
			this.OnReset();
			this.IsSslEnabled(false);
		}

		/// <summary>
		/// Recreates every field with an empty default, discarding earlier values. Server-side
		/// items such as TimeCreated, BalanceRemaining and IsPaid are built with the trailing flags
		/// 2, 2, 0. User-editable ones such as RefNumber and Rate use 1, 1, 2.
		/// </summary>
		protected internal override void OnReset()
		{
			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 0, 1, 2);
			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 1, 1, 2);
			this.RefNumber = new StringField(this, "", "RefNumber", "RefNumber", 1, 1, 2);
			this.Item = new ReferenceField(this, "", "Item", "ItemRef", 0, 1, 2);
			this.Quantity = new DecimalField(this, "", "Quantity", "Quantity", 1, 1, 2);
			this.Rate = new DollarAmountField(this, "", "Rate", "Rate", 1, 1, 2);
			this.Description = new StringField(this, "", "Desc", "Desc", 1, 1, 2);
			this.ArAccount = new ReferenceField(this, "", "ARAccount", "ARAccountRef", 1, 1, 2);
			this.Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			this.BilledDate = new DateField(this, "", "BilledDate", "BilledDate", 1, 1, 2);
			this.DueDate = new DateField(this, "", "DueDate", "DueDate", 1, 1, 2);
			this.OverrideItemAccount = new ReferenceField(this, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2);
			this.UnitOfMeasure = new StringField(this, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2);
			this.TxnId = new StringField(this, "", "Id", "TxnID", 2, 0, 2);
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2);
			this.OverrideUomSet = new ReferenceField(this, "", "OverrideUOMSet", "OverrideUOMSetRef", 2, 1, 2);
			this.BalanceRemaining = new DollarAmountField(this, "", "BalanceRemaining", "BalanceRemaining", 2, 2, 0);
			this.TransactionNumber = new StringField(this, "", "TransactionNumber", "TxnNumber", 2, 2, 0);
			this.IsPaid = new BoolField(this, false, "IsPaid", "IsPaid", 2, 2, 0);
			this.LinkedTxn = new TextItemList(this, "LinkedTxn", "", "LinkedTxn", "", 2, 2, 0);
			this.Amount = new DollarAmountField(this, "", "Amount", "Amount", 1, 1, 2);
			this.UnitOfMeasure.SetMinVersion("7.0");
			this.OverrideUomSet.SetMinVersion("7.0");
			this.OverrideItemAccount.SetMinVersion("3.0");
			// The array is sized for exactly the 23 fields appended below. FieldCount starts at 0
			// and advances with each append, so adding a field means raising the size and adding
			// one more append; otherwise the array write throws IndexOutOfRangeException.
			this.Fields = new FieldDescriptor[23];
			this.FieldCount = 0;
			FieldDescriptor[] array = this.Fields;
			int num = this.FieldCount;
			this.FieldCount = num + 1;
			array[num] = this.TxnId;
			FieldDescriptor[] array2 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array2[num] = this.TimeCreated;
			FieldDescriptor[] array3 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array3[num] = this.TimeModified;
			FieldDescriptor[] array4 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array4[num] = this.EditSequence;
			// TransactionNumber goes fifth, ahead of Customer, even though it is created near the
			// end above; the append order, not the creation order, sets its position in Fields.
			FieldDescriptor[] array5 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array5[num] = this.TransactionNumber;
			FieldDescriptor[] array6 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array6[num] = this.Customer;
			FieldDescriptor[] array7 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array7[num] = this.TransactionDate;
			FieldDescriptor[] array8 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array8[num] = this.RefNumber;
			FieldDescriptor[] array9 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array9[num] = this.Item;
			FieldDescriptor[] array10 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array10[num] = this.Quantity;
			FieldDescriptor[] array11 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array11[num] = this.UnitOfMeasure;
			FieldDescriptor[] array12 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array12[num] = this.OverrideUomSet;
			FieldDescriptor[] array13 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array13[num] = this.Rate;
			FieldDescriptor[] array14 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array14[num] = this.Amount;
			FieldDescriptor[] array15 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array15[num] = this.BalanceRemaining;
			FieldDescriptor[] array16 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array16[num] = this.Description;
			FieldDescriptor[] array17 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array17[num] = this.ArAccount;
			FieldDescriptor[] array18 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array18[num] = this.Class;
			FieldDescriptor[] array19 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array19[num] = this.BilledDate;
			FieldDescriptor[] array20 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array20[num] = this.DueDate;
			FieldDescriptor[] array21 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array21[num] = this.OverrideItemAccount;
			FieldDescriptor[] array22 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array22[num] = this.IsPaid;
			FieldDescriptor[] array23 = this.Fields;
			num = this.FieldCount;
			this.FieldCount = num + 1;
			array23[num] = this.LinkedTxn;
		}

		/// <summary>
		/// Calls base.CheckVersion because this class declares its own CheckVersion(string), which
		/// sets the Class full name and returns nothing. A version below 3.0 makes modification
		/// fail with error 752.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			bool flag = base.CheckVersion("3.0");
			if (!flag) {
				throw new RequestException(752, "QBXMLVersion must be 3.0 or higher to modify Statement Charges.");
			}
		}

		/// <summary>
		/// Compares the requested version with 2.0 first; if it is lower, error 752 is thrown and
		/// base.SetQbxmlVersion is never reached.
		/// </summary>
		public override void SetQbxmlVersion(string version)
		{
			bool flag = QuickBooksSession.CompareVersions(version, "2.0");
			if (!flag) {
				throw new RequestException(752, "The StatementCharge component requires that QBXMLVersion be 2.0 or higher.");
			}
			base.SetQbxmlVersion(version);
		}

		public string GetCustomerName()
		{
			string result = this.Customer.GetFullName();
			return result;
		}

		/// <summary>
		/// Returns the Customer reference's list id.
		/// </summary>
		public string GetCreditCardAccountId()
		{
			string result = this.Customer.GetListId();
			return result;
		}

		/// <summary>
		/// Reads the ARAccount reference's full name; it builds no request text.
		/// </summary>
		public string BuildModRequestClose()
		{
			string result = this.ArAccount.GetFullName();
			return result;
		}

		/// <summary>
		/// Reads the ARAccount reference's list id.
		/// </summary>
		public string CreateRequestXml()
		{
			string result = this.ArAccount.GetListId();
			return result;
		}

		/// <summary>
		/// Returns the Amount field's stored text, which is whatever SetAmount last assigned.
		/// </summary>
		public string HasSessionTickets()
		{
			string result = this.Amount.GetText();
			return result;
		}

		/// <summary>
		/// Returns the BalanceRemaining text; this class has no setter for that field.
		/// </summary>
		public string IsAustralianLocale()
		{
			string result = this.BalanceRemaining.GetText();
			return result;
		}

		public string GetBilledDate()
		{
			string result = this.BilledDate.GetValue();
			return result;
		}

		/// <summary>
		/// Reads the Class reference's full name.
		/// </summary>
		public string BuildIncludeRetElements()
		{
			string result = this.Class.GetFullName();
			return result;
		}

		/// <summary>
		/// Reads the Class reference's list id.
		/// </summary>
		public string GetLastRequestXml()
		{
			string result = this.Class.GetListId();
			return result;
		}

		public string GetDescription()
		{
			string result = this.Description.GetValue();
			return result;
		}

		/// <summary>
		/// Returns the DueDate field's value.
		/// </summary>
		public string RejectWebExport()
		{
			string result = this.DueDate.GetValue();
			return result;
		}

		public bool GetIsPaid()
		{
			bool result = this.IsPaid.GetValue();
			return result;
		}

		public string GetItemId()
		{
			string result = this.Item.GetListId();
			return result;
		}

		public string GetItemName()
		{
			string result = this.Item.GetFullName();
			return result;
		}

		/// <summary>
		/// Returns the LinkedTxn list's lines as an ItemList; this class has no setter for the
		/// list.
		/// </summary>
		public ItemList GetLinkedTxn()
		{
			ItemList result = this.LinkedTxn.GetLines();
			return result;
		}

		public string GetQuantity()
		{
			string result = this.Quantity.GetValue();
			return result;
		}

		public string GetRate()
		{
			string result = this.Rate.GetText();
			return result;
		}

		public string GetRefNumber()
		{
			string result = this.RefNumber.GetValue();
			return result;
		}

		public string GetTransactionDate()
		{
			string result = this.TransactionDate.GetValue();
			return result;
		}

		public string GetTxnId()
		{
			string result = this.TxnId.GetValue();
			return result;
		}

		public void SetCustomerName(string value)
		{
			this.Customer.SetFullName(value);
		}

		public void SetCustomerId(string value)
		{
			this.Customer.SetListId(value);
		}

		/// <summary>
		/// Sets the ARAccount reference's full name.
		/// </summary>
		public void HandleResponse(string value)
		{
			this.ArAccount.SetFullName(value);
		}

		/// <summary>
		/// Sets the ARAccount reference's list id.
		/// </summary>
		public void FindFieldIndex(string value)
		{
			this.ArAccount.SetListId(value);
		}

		/// <summary>
		/// Stores the text through AssignValue, so unlike ParseDollarAmount there is no digit check
		/// and no padding: "5" stays "5".
		/// </summary>
		public void SetAmount(string value)
		{
			this.Amount.AssignValue(value);
		}

		public void SetBilledDate(string value)
		{
			this.BilledDate.SetLimitedValue(value);
		}

		/// <summary>
		/// Sets the Class full name; this member is why RejectUpdate has to call base.CheckVersion
		/// explicitly.
		/// </summary>
		public void CheckVersion(string value)
		{
			this.Class.SetFullName(value);
		}

		/// <summary>
		/// Sets the Class reference's list id.
		/// </summary>
		public void GetCustomField(string value)
		{
			this.Class.SetListId(value);
		}

		/// <summary>
		/// Sets the Description text through SetLimitedValue.
		/// </summary>
		public void NavigateTo(string value)
		{
			this.Description.SetLimitedValue(value);
		}

		public void SetDueDate(string value)
		{
			this.DueDate.SetLimitedValue(value);
		}

		public void SetItemId(string value)
		{
			this.Item.SetListId(value);
		}

		public void SetItemName(string value)
		{
			this.Item.SetFullName(value);
		}

		public void SetQuantity(string value)
		{
			this.Quantity.SetValue(value);
		}

		/// <summary>
		/// Works like SetAmount: the rate is stored unparsed through AssignValue.
		/// </summary>
		public void SetRate(string value)
		{
			this.Rate.AssignValue(value);
		}

		public void SetRefNumber(string value)
		{
			this.RefNumber.SetLimitedValue(value);
		}

		public void SetTransactionDate(string value)
		{
			this.TransactionDate.SetLimitedValue(value);
		}

		/// <summary>
		/// OnReset rebuilds every field below, so references taken before a reset point at
		/// discarded objects.
		/// </summary>
		internal ReferenceField Customer;

		internal DateField TransactionDate;

		internal StringField RefNumber;

		internal ReferenceField Item;

		internal DecimalField Quantity;

		internal StringField Description;

		internal ReferenceField ArAccount;

		internal ReferenceField Class;

		internal DateField BilledDate;

		internal DateField DueDate;

		internal ReferenceField OverrideItemAccount;

		internal StringField UnitOfMeasure;

		internal DollarAmountField Amount;

		internal DollarAmountField BalanceRemaining;

		internal DollarAmountField Rate;

		internal StringField TxnId;

		internal StringField TimeCreated;

		internal StringField TimeModified;

		internal StringField EditSequence;

		internal StringField TransactionNumber;

		internal ReferenceField OverrideUomSet;

		internal BoolField IsPaid;
	}
}
