/*
 * Turns a ReceivePaymentRequest's AutoApply setting into XML for that request. The constructor
 * keeps the owning request, and BuildAutoApplyXml reads its AutoApply each time it runs, so the
 * output follows later SetAutoApply calls.
 */
namespace QuickBooksAdapter
{
	internal sealed class AutoApplyHandler : FieldDescriptor
	{
		private ReceivePaymentRequest payment = null;

		public AutoApplyHandler(ReceivePaymentRequest owner)
		{
			this.payment = owner;
			this.aov = true;
			this.aou = 1;
			this.S = 0;
			this.aot = 2;
			this.pelbedor = "bar";
		}

		internal override int GetAutoApplyValue(int mode)
		{
			if (mode == 0)
			{
				return 0;
			}
			return 2;
		}

		internal override void SetEntryValue(string value)
		{
		}

		internal override string GetEmptyXml()
		{
			return "";
		}

		internal override bool IsAlwaysValid()
		{
			return true;
		}

		internal override bool IsFirstApply(int mode)
		{
			return mode == 0;
		}

		internal override string BuildAutoApplyXml()
		{
			string xml;
			// A value of 0 throws 201, 1 writes IsAutoApply 0 and 2 writes IsAutoApply 1. A value
			// of 3 writes nothing, but throws 141 unless AppliedToTxns.MM() is true, and any other
			// value throws 999.
			switch (this.payment.AutoApply)
			{
			case 0:
				throw new RequestException(201, "You must set the AutoApply property before attempting an Add.");
			case 1:
				xml = "<IsAutoApply>0</IsAutoApply>";
				break;
			case 2:
				xml = "<IsAutoApply>1</IsAutoApply>";
				break;
			case 3:
				if (!this.payment.AppliedToTxns.MM())
				{
					throw new RequestException(141, "You must set the AppliedTo collection to do a custom ReceivePayment.");
				}
				xml = "";
				break;
			default:
				throw new RequestException(999, "Bad value for AutoApply.");
			}
			return xml;
		}
	}
}
