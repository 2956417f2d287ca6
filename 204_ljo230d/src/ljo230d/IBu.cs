/*
 * Registers two option sets, CRMOptions and ERPOptions, and ku picks one of them by the
 * connection's Edition. Both sets start from IBI.Y. They then differ in the uNv.V flag, in the
 * type stored under uNv.Z (IHJ or IoQ), and in the list of modified or updated names stored under
 * uNv.w.
 */
using System;
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IBu : CJJ {
	public override void kG()
	{
		uNl crmOptions = new uNl();
		IBI.Y(crmOptions);
		crmOptions.B(uNv.V, false);
		crmOptions.B(uNv.I, CmQ.E);
		crmOptions.B(uNv.Z, typeof(IHJ));
		crmOptions.B(uNv.w, new string[]{"modifiedon"});
		this.U("CRMOptions", crmOptions);
		uNl erpOptions = new uNl();
		IBI.Y(erpOptions);
		erpOptions.B(uNv.V, true);
		erpOptions.B(uNv.I, CmQ.E);
		erpOptions.B(uNv.Z, typeof(IoQ));
		erpOptions.B(uNv.w, new string[]{"ModifiedDate", "SKS_EFT_AcctModifiedDate", "ModifiedDateTime1", "PlannedOrderModifiedDateTime", "LineModified", "ModifiedDT", "OrderModifiedDateTime", "ReleaseReasonOrderModified", "ModifiedOn", "PurchaseOrderResponseLastModificationDateTime", "ModifyDate", "LastUpdateDate", "UndiscountedCashFlowLastUpdatedDate", "RecoverableAmountLastUpdatedDate", "DateUpdated", "ModifiedTimestamp", "AccountEntryModifiedDate"});
		this.U("ERPOptions", erpOptions);
	}
	protected internal override string ku()
	{
		string edition = this.kj().ER("Edition");
		string result;
		// An empty Edition, or one found in neither IxH.G nor IxH.V, yields null. IxH.G is tested
		// first, so an edition listed in both gets CRMOptions.
		if (!vE.qq(edition))
		{
			if (vE.pN(IxH.G, edition.ToLower()))
			{
				result = "CRMOptions";
			}
			else
			{
				if (vE.pN(IxH.V, edition.ToLower()))
				{
					result = "ERPOptions";
				}
				else
				{
					result = null;
				}
			}
		}
		else
		{
			result = null;
		}
		return result;
	}
    }
}
