/*
 * Represents one line of a deposit with fifteen field objects: the line's type and ids, entity,
 * account, payment method, class, memo, check number and amount, plus override copies of memo,
 * check number and class. The memo, check-number and class setters write both the plain field and
 * its override. ApplyDefaults copies parsed plain values into the overrides, so each pair starts
 * out equal. Once a payment transaction id is modified, GetCombinedMemo switches to output built
 * from the payment ids and the override fields.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class DepositLine : LineBase, System.ICloneable

	{
		private StringField txnType;

		private StringField txnId;

		private StringField paymentTxnId;

		private StringField paymentTxnLineId;

		private StringField memo;

		private StringField checkNumber;

		private StringField overrideMemo;

		private StringField overrideCheckNumber;

		private ReferenceField entity;

		private ReferenceField account;

		private ReferenceField paymentMethod;

		private ReferenceField classRef;

		private ReferenceField overrideClassRef;

		private DollarAmountField amount;

		/// <summary>
		/// Both constructors make the same g call. The second one then applies the given XML
		/// through ApplyDefaults.
		/// </summary>
		public DepositLine()
		{
			g("DepositLine", 1, 1, 2);
		}

		public DepositLine(string xml)
		{
			g("DepositLine", 1, 1, 2);
			ApplyDefaults(xml);
		}

		/// <summary>
		/// MemberwiseClone copies only references, so the clone shares every field object with this
		/// line. A setter called on either one changes both.
		/// </summary>
		public object Clone()
		{
			object copy = MemberwiseClone();
			return copy;
		}

		public override string GetElementName()
		{
			string name = "DepositLineRet";
			return name;
		}

		/// <summary>
		/// Each field is created with a null owner. apc counts the entries placed in apb and ends
		/// at 15, exactly the array size, so a new field also needs a larger array.
		/// </summary>
		protected internal override void InitializeFields()
		{
			txnType = new StringField((object)null, "", "TxnType", "TxnType", 2, 2, 0);
			txnId = new StringField((object)null, "", "Id", "TxnID", 2, 2, 0);
			base.q = new StringField((object)null, "", "LineId", "TxnLineID", 2, 0, 0);
			paymentTxnId = new StringField((object)null, "", "PaymentTxnID", "PaymentTxnID", 3, 3, 2);
			paymentTxnLineId = new StringField((object)null, "", "PaymentTxnLineID", "PaymentTxnLineID", 3, 3, 2);
			overrideMemo = new StringField((object)null, "", "OverrideMemo", "OverrideMemo", 3, 3, 1);
			overrideCheckNumber = new StringField((object)null, "", "OverrideCheckNumber", "OverrideCheckNumber", 3, 3, 1);
			overrideClassRef = new ReferenceField(null, "", "OverrideClassRef", "OverrideClassRef", 3, 3, 1);
			entity = new ReferenceField(null, "", "Entity", "EntityRef", 1, 1, 2);
			account = new ReferenceField(null, "", "Account", "AccountRef", 1, 1, 2);
			memo = new StringField((object)null, "", "Memo", "Memo", 1, 1, 2);
			checkNumber = new StringField((object)null, "", "CheckNumber", "CheckNumber", 1, 1, 2);
			paymentMethod = new ReferenceField(null, "", "PaymentMethod", "PaymentMethodRef", 1, 1, 2);
			classRef = new ReferenceField(null, "", "Class", "ClassRef", 1, 1, 2);
			amount = new DollarAmountField((object)null, "", "Amount", "Amount", 1, 1, 2);
			apc = 0;
			apb = new FieldDescriptor[15];
			apb[apc++] = txnType;
			apb[apc++] = txnId;
			apb[apc++] = base.q;
			apb[apc++] = paymentTxnId;
			apb[apc++] = paymentTxnLineId;
			apb[apc++] = entity;
			apb[apc++] = account;
			apb[apc++] = memo;
			apb[apc++] = checkNumber;
			apb[apc++] = paymentMethod;
			apb[apc++] = classRef;
			apb[apc++] = amount;
			apb[apc++] = overrideMemo;
			apb[apc++] = overrideCheckNumber;
			apb[apc++] = overrideClassRef;
		}

		/// <summary>
		/// With no modified payment transaction id, the base output is used. With one, the result
		/// is that id's element followed by each modified element among payment line id, override
		/// memo, override check number and override class, in that fixed order. For example, a set
		/// payment id plus an override memo gives two elements. Entity, account, amount and the
		/// plain fields are left out of this form.
		/// </summary>
		protected internal override string GetCombinedMemo()
		{
			if (!paymentTxnId.IsModified())
			{
				return base.GetCombinedMemo();
			}
			string xml = "";
			xml += paymentTxnId.ToXmlElement();
			if (paymentTxnLineId.IsModified())
			{
				xml += paymentTxnLineId.ToXmlElement();
			}
			if (overrideMemo.IsModified())
			{
				xml += overrideMemo.ToXmlElement();
			}
			if (overrideCheckNumber.IsModified())
			{
				xml += overrideCheckNumber.ToXmlElement();
			}
			if (overrideClassRef.IsModified())
			{
				xml += overrideClassRef.ToXmlElement();
			}
			return xml;
		}

		/// <summary>
		/// The copies must come after the base parse, because only then do the memo, check number
		/// and class fields hold the parsed values. The class override takes the raw value rather
		/// than a name or an id.
		/// </summary>
		internal override void ApplyDefaults(string xml)
		{
			base.ApplyDefaults(xml);
			overrideMemo.ParseValue(memo.GetValue());
			overrideCheckNumber.ParseValue(checkNumber.GetValue());
			overrideClassRef.ParseValue(classRef.GetRawValue());
		}

		public void SetEntityId(string value)
		{
			entity.SetListId(value);
		}

		public void SetEntityFullName(string value)
		{
			entity.SetFullName(value);
		}

		public void SetAccountId(string value)
		{
			account.SetListId(value);
		}

		public void SetAccountFullName(string value)
		{
			account.SetFullName(value);
		}

		/// <summary>
		/// Writing the override as well lets the payment-id form of GetCombinedMemo, which reads
		/// only override fields, carry the value.
		/// </summary>
		public void SetMemo(string value)
		{
			memo.Assign(value);
			overrideMemo.Assign(value);
		}

		public void SetCheckNumber(string value)
		{
			checkNumber.Assign(value);
			overrideCheckNumber.Assign(value);
		}

		public void SetPaymentMethodId(string value)
		{
			paymentMethod.SetListId(value);
		}

		public void SetPaymentMethodFullName(string value)
		{
			paymentMethod.SetFullName(value);
		}

		/// <summary>
		/// Both class setters update classRef and its override together, the same way SetMemo and
		/// SetCheckNumber handle their pairs.
		/// </summary>
		public void SetClassId(string value)
		{
			classRef.SetListId(value);
			overrideClassRef.SetListId(value);
		}

		public void SetClassFullName(string value)
		{
			classRef.SetFullName(value);
			overrideClassRef.SetFullName(value);
		}

		/// <summary>
		/// The amount goes through ParseDollarAmount, unlike the string setters, which use Assign.
		/// </summary>
		public void SetAmount(string value)
		{
			amount.ParseDollarAmount(value);
		}

		/// <summary>
		/// Once this field reports itself modified, GetCombinedMemo switches to its payment-id
		/// form.
		/// </summary>
		public void SetPaymentTxnId(string value)
		{
			paymentTxnId.Assign(value);
		}

		public void SetPaymentTxnLineId(string value)
		{
			paymentTxnLineId.Assign(value);
		}

		public string GetTxnType()
		{
			string result = txnType.GetValue();
			return result;
		}

		public string GetTxnId()
		{
			string result = txnId.GetValue();
			return result;
		}

		public string GetEntityId()
		{
			string result = entity.GetListId();
			return result;
		}

		public string GetEntityFullName()
		{
			string result = entity.GetFullName();
			return result;
		}

		public string GetAccountId()
		{
			string result = account.GetListId();
			return result;
		}

		public string GetAccountFullName()
		{
			string result = account.GetFullName();
			return result;
		}

		public string GetMemo()
		{
			string result = memo.GetValue();
			return result;
		}

		public string GetCheckNumber()
		{
			string result = checkNumber.GetValue();
			return result;
		}

		public string GetPaymentMethodId()
		{
			string result = paymentMethod.GetListId();
			return result;
		}

		public string GetPaymentMethodFullName()
		{
			string result = paymentMethod.GetFullName();
			return result;
		}

		public string GetClassId()
		{
			string result = classRef.GetListId();
			return result;
		}

		public string GetClassFullName()
		{
			string result = classRef.GetFullName();
			return result;
		}

		public string GetAmount()
		{
			string result = amount.GetText();
			return result;
		}

		public string GetPaymentTxnId()
		{
			string result = paymentTxnId.GetValue();
			return result;
		}

		public string GetPaymentTxnLineId()
		{
			string result = paymentTxnLineId.GetValue();
			return result;
		}
	}
}
