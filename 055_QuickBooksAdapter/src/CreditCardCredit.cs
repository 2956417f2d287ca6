/*
 * Credit card credit transaction: it differs from the charge only in the CreditCardCredit entity
 * tag, and CreditCardTransactionBase builds all of its fields.
 */
using System.Data.SqlTypes;

using System.Runtime.InteropServices;

namespace QuickBooksAdapter
{
	using Marshal = System.Runtime.InteropServices.Marshal;

	// Sealed, concrete CreditCardCredit component.
	internal sealed class CreditCardCredit : CreditCardTransactionBase
	{
		internal override string EntityTag()
		{
			string value = "CreditCardCredit";
			return value;
		}

		public CreditCardCredit(object callback, object owner) : base(owner)
		{
		}
	}
}
