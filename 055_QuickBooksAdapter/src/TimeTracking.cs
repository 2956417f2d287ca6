/*
 * Models a time tracking transaction as sixteen typed fields at fixed positions in Fields.
 * Billable state is kept in two forms at once: the BillableStatus enumeration, gated from
 * QBXMLVersion 6.0, and the IsBillable and IsBilled tri-state flags, limited to 5.0.
 * SetBillableStatus writes both forms. ThrowSpecialUsage returns a usage code for Customer and
 * ServiceItem based on IsBillable's state, and RejectUpdate refuses modifications below 6.0.
 */
using System.Data;
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
	internal sealed class TimeTracking : TransactionRecord
	{
		/// <summary>
		/// Produces "&lt;/TxnID&gt;&lt;/TimeTrackingQueryRq&gt;", which closes a TxnID element and
		/// then the query element named after EntityTag.
		/// </summary>
		internal override string GetCloseTag()
		{
			string result = "</TxnID></" + this.EntityTag() + "QueryRq>";
			return result;
		}

		internal override string EntityTag()
		{
			string result = "TimeTracking";
			return result;
		}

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

		/// <summary>
		/// FieldCount is set to 16 before any slot is filled, so the assignments below must cover
		/// indices 0 to 15; indices 6 and 7 are the ones ThrowSpecialUsage handles.
		/// </summary>
		protected internal override void OnReset()
		{
			this.Fields = new FieldDescriptor[16];
			this.FieldCount = 16;
			this.TxnId = new StringField(this, "", "Id", "TxnID", 2, 0, 0);
			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 0, 16);
			this.TransactionDate = new DateField(this, "", "TransactionDate", "TxnDate", 0, 1, 2);
			this.Employee = new ReferenceField(this, "", "Employee", "EntityRef", 0, 0, 2);
			// Customer and ServiceItem are the only fields here built with kind 3, and they sit at
			// indices 6 and 7, the two cases ThrowSpecialUsage handles.
			this.Customer = new ReferenceField(this, "", "Customer", "CustomerRef", 3, 1, 2);
			this.ServiceItem = new ReferenceField(this, "", "ServiceItem", "ItemServiceRef", 3, 1, 2);
			// Rate is a RateField, so whether it counts as changed also depends on the owner's
			// session check in RateField.HasChanged.
			this.Rate = new RateField(this, "", "Rate", "Rate", 1, 2, 2);
			this.Duration = new DurationField(this, 0, "Duration", "Duration", 0, 0, 2);
			this.Class = new ReferenceField(this, "", "Class", "ClassRef", 1, 1, 2);
			this.PayrollWage = new ReferenceField(this, "", "PayrollWageItem", "PayrollItemWageRef", 1, 1, 2);
			this.Notes = new StringField(this, "", "Notes", "Notes", 1, 1, 2, 4095);
			this.IsBillable = new TriStateField(this, 0, "IsBillable", "IsBillable", 1, 1, 2);
			this.IsBilled = new TriStateField(this, 0, "IsBilled", "IsBilled", 2, 1, 0);
			// Option codes 1 to 3 are the same values SetBillableStatus maps onto the tri-state
			// flags.
			this.BillableStatus = new EnumField(this, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 3);
			this.BillableStatus.SetWasSet(false);
			this.BillableStatus.SetOption("Billable", 1);
			this.BillableStatus.SetOption("NotBillable", 2);
			this.BillableStatus.SetOption("HasBeenBilled", 3);
			this.BillableStatus.SetMinVersion("6.0");
			this.IsBillable.SetMaxVersion("5.0");
			this.IsBilled.SetMaxVersion("5.0");
			this.Fields[0] = this.TxnId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.TransactionDate;
			this.Fields[5] = this.Employee;
			this.Fields[6] = this.Customer;
			this.Fields[7] = this.ServiceItem;
			this.Fields[8] = this.Rate;
			this.Fields[9] = this.Duration;
			this.Fields[10] = this.Class;
			this.Fields[11] = this.PayrollWage;
			this.Fields[12] = this.Notes;
			this.Fields[13] = this.BillableStatus;
			this.Fields[14] = this.IsBillable;
			this.Fields[15] = this.IsBilled;
		}

		/// <summary>
		/// OnReset runs first, and the callback is attached only when record is a
		/// TimeTrackingRecord; this is the reverse of the order in StatementCharge.
		/// </summary>
		public TimeTracking(object record, object owner) : base(owner)
		{
			this.OnReset();
			bool flag = record is TimeTrackingRecord;
			if (flag) {
				this.Callback = (TimeTrackingRecord)record;
			}
		}

		public void SetTransactionDate(string value)
		{
			this.TransactionDate.SetLimitedValue(value);
		}

		public void SetEmployeeName(string value)
		{
			this.Employee.SetFullName(value);
		}

		public void IsVersionSupported(string value)
		{
			this.Employee.SetListId(value);
		}

		public void StripEnvelope(string value)
		{
			this.Customer.SetFullName(value);
		}

		public void SetCustomerId(string value)
		{
			this.Customer.SetListId(value);
		}

		public void HasXPathMatch(string value)
		{
			this.ServiceItem.SetFullName(value);
		}

		public void GetCustomField(string value)
		{
			this.ServiceItem.SetListId(value);
		}

		public void SetPayrollWageName(string value)
		{
			this.PayrollWage.SetFullName(value);
		}

		public void SetPayrollWageId(string value)
		{
			this.PayrollWage.SetListId(value);
		}

		/// <summary>
		/// Passes the text to Duration's colon-format parser instead of storing it directly.
		/// </summary>
		public void NavigateTo(string value)
		{
			this.Duration.ParseColonFormat(value);
		}

		public void SetNotes(string value)
		{
			this.Notes.SetLimitedValue(value);
		}

		public string GetTxnId()
		{
			string result = this.TxnId.GetValue();
			return result;
		}

		public string GetTransactionDate()
		{
			string result = this.TransactionDate.GetValue();
			return result;
		}

		public string GetEmployeeName()
		{
			string result = this.Employee.GetFullName();
			return result;
		}

		public string GetEmployeeId()
		{
			string result = this.Employee.GetListId();
			return result;
		}

		public string GetCustomerName()
		{
			string result = this.Customer.GetFullName();
			return result;
		}

		public string GetServiceItemName()
		{
			string result = this.ServiceItem.GetFullName();
			return result;
		}

		public string GetServiceItemId()
		{
			string result = this.ServiceItem.GetListId();
			return result;
		}

		public string GetPayrollWageName()
		{
			string result = this.PayrollWage.GetFullName();
			return result;
		}

		public string GetPayrollWageId()
		{
			string result = this.PayrollWage.GetListId();
			return result;
		}

		public string GetCustomerId()
		{
			string result = this.Customer.GetListId();
			return result;
		}

		public string GetDuration()
		{
			string result = this.Duration.GetValue();
			return result;
		}

		public string GetNotes()
		{
			string result = this.Notes.GetValue();
			return result;
		}

		/// <summary>
		/// Casts BillableStatus to IntField to read its stored option code.
		/// </summary>
		public int GetBillableStatusValue()
		{
			int result = ((IntField)this.BillableStatus).GetValue();
			return result;
		}

		/// <summary>
		/// Returns 0 when IsBillable's state is 1 and 1 otherwise, for index 6 and index 7 alike.
		/// For example, after SetBillableStatus(1) both return 0, and after SetBillableStatus(2)
		/// both return 1. Any other index throws RequestException 904.
		/// </summary>
		protected internal override int ThrowSpecialUsage(int fieldIndex, int usage)
		{
			checked
			{
				int result;
				int num = fieldIndex;
				int num2 = num;
				if (num2 != 6) {
					if (num2 != 7) {
						throw new RequestException(904, "Internal error: Unknown usage for field " + fieldIndex);
					}
					result = ((this.IsBillable.GetState() == 1) ? 0 : 1);
				}
				else {
					result = ((this.IsBillable.GetState() == 1) ? 0 : 1);
				}
				return result;
			}
		}

		/// <summary>
		/// This class declares no CheckVersion of its own, so this.CheckVersion is the base check;
		/// below 6.0, modification fails with error 752.
		/// </summary>
		protected internal override void RejectUpdate()
		{
			bool flag = this.CheckVersion("6.0");
			if (!flag) {
				throw new RequestException(752, "QBXMLVersion must be 6.0 or higher to modify Time Tracking transactions.");
			}
		}

		/// <summary>
		/// Passes the code to BillableStatus, clears both flags, then sets one: 1 gives IsBillable
		/// state 1, 2 gives IsBillable state 2, and 3 gives IsBilled state 1. Any other value
		/// leaves both flags at 0.
		/// </summary>
		public void SetBillableStatus(int value)
		{
			this.BillableStatus.AssignValue(value);
			this.IsBillable.SetState(0);
			this.IsBilled.SetState(0);
			bool flag = value == 1;
			if (flag) {
				this.IsBillable.SetState(1);
			}
			flag = (value == 2);
			if (flag) {
				this.IsBillable.SetState(2);
			}
			flag = (value == 3);
			if (flag) {
				this.IsBilled.SetState(1);
			}
		}

		internal StringField TxnId;

		internal StringField TimeCreated;

		internal StringField TimeModified;

		internal StringField EditSequence;

		internal DateField TransactionDate;

		internal ReferenceField Employee;

		internal ReferenceField Customer;

		internal ReferenceField ServiceItem;

		internal DurationField Duration;

		internal ReferenceField Class;

		internal ReferenceField PayrollWage;

		internal StringField Notes;

		internal TriStateField IsBillable;

		internal TriStateField IsBilled;

		internal RateField Rate;

		internal EnumField BillableStatus;
	}
}
