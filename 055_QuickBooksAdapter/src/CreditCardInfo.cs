/*
 * Groups six credit card values into one aggregate: the card number, the expiration month and
 * year, the name, the address and the postal code. InitializeFields builds their field objects and
 * registers them in the inherited apb array. Every getter and setter goes through those field
 * objects, so none may be called before InitializeFields has run, while the fields are still null.
 */
using System;

namespace QuickBooksAdapter
{
	internal sealed class CreditCardInfo : LineAggregate, ICloneable
	{
		private StringField creditCardNumber = null;

		private IntField expirationMonth = null;

		private IntField expirationYear = null;

		private StringField nameOnCard = null;

		private StringField creditCardAddress = null;

		private StringField creditCardPostalCode = null;

		public CreditCardInfo()
		{
			this.g("CreditCardInfo", 1, 1, 2);
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone refers to the same StringField and IntField
		/// objects as the original, not to copies of them.
		/// </summary>
		public object Clone()
		{
			object copy = base.MemberwiseClone();
			return copy;
		}

		protected internal override void InitializeFields()
		{
			this.creditCardNumber = new StringField(null, "", "CreditCardNumber", "CreditCardNumber", 1, 1, 2);
			this.expirationMonth = new IntField(null, 0, "ExpirationMonth", "ExpirationMonth", 1, 1, 2);
			this.expirationYear = new IntField(null, 0, "ExpirationYear", "ExpirationYear", 1, 1, 2);
			this.nameOnCard = new StringField(null, "", "NameOnCard", "NameOnCard", 1, 1, 2);
			this.creditCardAddress = new StringField(null, "", "CreditCardAddress", "CreditCardAddress", 1, 1, 2);
			this.creditCardPostalCode = new StringField(null, "", "CreditCardPostalCode", "CreditCardPostalCode", 1, 1, 2);
			// The six slots are filled in the order the fields are created, and apc is set to the
			// array length. Adding a field means changing the array size, apc and the slot
			// assignments together.
			this.apb = new FieldDescriptor[6];
			this.apc = 6;
			this.apb[0] = this.creditCardNumber;
			this.apb[1] = this.expirationMonth;
			this.apb[2] = this.expirationYear;
			this.apb[3] = this.nameOnCard;
			this.apb[4] = this.creditCardAddress;
			this.apb[5] = this.creditCardPostalCode;
			this.W("3.0");
			base.c();
		}

		public string GetCreditCardAddress()
		{
			string value = this.creditCardAddress.GetValue();
			return value;
		}

		public int GetExpirationMonth()
		{
			int value = this.expirationMonth.GetValue();
			return value;
		}

		public int GetExpirationYear()
		{
			int value = this.expirationYear.GetValue();
			return value;
		}

		public string GetNameOnCard()
		{
			string value = this.nameOnCard.GetValue();
			return value;
		}

		public string GetCreditCardNumber()
		{
			string value = this.creditCardNumber.GetValue();
			return value;
		}

		public string GetCreditCardPostalCode()
		{
			string value = this.creditCardPostalCode.GetValue();
			return value;
		}

		public void SetCreditCardAddress(string value)
		{
			this.creditCardAddress.Assign(value);
		}

		public void SetExpirationMonth(int value)
		{
			this.expirationMonth.AssignValue(value);
		}

		public void SetExpirationYear(int value)
		{
			this.expirationYear.AssignValue(value);
		}

		public void SetNameOnCard(string value)
		{
			this.nameOnCard.Assign(value);
		}

		public void SetCreditCardNumber(string value)
		{
			this.creditCardNumber.Assign(value);
		}

		public void SetCreditCardPostalCode(string value)
		{
			this.creditCardPostalCode.Assign(value);
		}
	}
}
