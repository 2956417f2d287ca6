/*
 * Static configuration. The static constructor fills the option table Y and maps operation names
 * in k to handler types. ua builds a chain of Sv objects in which each new object receives the
 * previous one. The static constructor runs before the first use of any static member, so k and Y
 * are filled before they are read.
 */
using System;
using evdefen.core.sdf.co.Support;
using evdefen.core.meta.jpp;
using evdefen.core.jdbc.common;
using evdefen.core.servlet;
using evdefen.core.sdf.co;
using evdefen.core.servlet.serveroperations.util;
using evdefen.core.servlet.serveroperations;
using evdefen.core.meta.json;
namespace fn200a
{
	internal class ppX
	{
		static ppX()
		{
			Y.WH((jXt) 74, new string[] {"yyyy-MM-dd'T'HH:mm:sszzz"});
			Y.WH((jXt) 64, jFa.K(""));
			Y.WH((jXt) 140, "*");
			Y.WH((jXt) 1, false);
			Y.WH((jXt) 5, true);
			Y.WH((jXt) 3, true);
			Y.WH((jXt) 83, typeof(ppS));
			Y.WH((jXt) 58, new string[] {"OAuthClientId", "LoginId"});
			Y.WH((jXt) 76, new string[] {"LoginId", "IataCode_p", "MerchantType_p", "MerchantID_p", "Zip_p", "Relevance_p", "Name_p", "Address_p", "McCode_p", "TaxId_p", "Address2_p", "Country_p", "PaidDateBefore_p", "CreateDateBefore_p", "HasImages_p", "ProcessingPaymentDateBefore_p", "EntryTransactionDateBefore_p", "ExpenseTypeCode_p", "SubmitDateAfter_p", "UserDefinedDateBefore_p", "BatchID_p", "ProcessingPaymentDateAfter_p", "ModifiedDateBefore_p", "PaymentType_p", "UserDefinedDateAfter_p", "HasAttendees_p", "PaidDateAfter_p", "ExpenseGroupConfigID_p", "IsTestUser_p", "HasBillableExpenses_p", "HasVAT_p", "ReimbursementMethod_p", "AttendeeTypeCode_p", "ModifiedDateAfter_p", "CreateDateAfter_p", "SubmitDateBefore_p", "CountryCode_p", "EntryTransactionDateAfter_p", "VendorName_p", "OpportunityType_p", "TripId_p", "ToUtc_p", "FromUtc_p", "City_p", "AttendeeID_p", "Modifiedafter_p", "ReportID_p", "ItemizationID_p"});
			// Operation keys map to handler types; for example the key ending in TESTCONNECTION
			// yields ppL, and the one ending in SELECT yields ppm.
			k.Hg("MELMETRO.CONCURADOOPS.SELECT", typeof(ppm));
			k.Hg("MELMETRO.CONCURADOOPS.INSERT", typeof(ppW));
			k.Hg("MELMETRO.CONCURADOOPS.DELETE", typeof(ppn));
			k.Hg("MELMETRO.CONCURADOOPS.UPDATE", typeof(ppd));
			k.Hg("MELMETRO.CONCURADOOPS.LISTVIEWS", typeof(ppk));
			k.Hg("MELMETRO.CONCURADOOPS.LISTTABLES", typeof(ppB));
			k.Hg("MELMETRO.CONCURADOOPS.LISTCOLUMNS", typeof(ppp));
			k.Hg("MELMETRO.CONCURADOOPS.EXECUTEOPERATION", typeof(ppj));
			k.Hg("MELMETRO.CONCURADOOPS.TESTCONNECTION", typeof(ppL));
			k.Hg("COREOPS.CREATESCHEMA", typeof(Cz));
		}
		public static Sv ua(ha b, jXu mode)
		{
			Sv sv;
			// jXu.d builds six objects: jpE, jpQ, WWz, ym, pWO and then ES. Every other mode skips
			// WWz and pWO. The last one created, ES, is returned, and jpE at the start of the
			// chain receives null.
			if (mode == jXu.d)
			{
				sv = new jpE(b, null);
				sv = new jpQ(b, sv);
				sv = new WWz(b, sv);
				sv = new ym(b, sv);
				sv = new pWO(b, sv);
				sv = new ES(b, sv);
			}
			else
			{
				sv = new jpE(b, null);
				sv = new jpQ(b, sv);
				sv = new ym(b, sv);
				sv = new ES(b, sv);
			}
			return sv;
		}
		public static WjL<string, Type> k = new WjL<string, Type>();
		public static WjL<string, Type> J = null;
		public static jXI Y = new jXI();
	}

}
