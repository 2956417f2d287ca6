/*
 * Credit card charge transaction; it only supplies its entity tag, and CreditCardTransactionBase
 * builds all fields.
 */
using System.Data.SqlTypes;


namespace QuickBooksAdapter
{
	// Sealed, concrete CreditCardCharge.
	internal sealed class CreditCardCharge : CreditCardTransactionBase
	{
		internal override string EntityTag()
		{
			string value = "CreditCardCharge";
			return value;
		}

		public CreditCardCharge(object callback, object owner) : base(owner)
		{
		}
	}
}
