/*
 * Holds static configuration: the settings table c, the map U from operation keys to handler
 * types, and a factory l that builds a chain of wrapper objects around the context.
 */
using System;

namespace fn230e {
  internal class nBl {

    public static OdG<string, Type> U = new OdG<string, Type>();
    public static OdG<string, Type> I = null;
    /// <summary>
    /// The static constructor fills c and U once before first use. c gets a timestamp pattern with
    /// a literal T and an offset, the user properties OAuthClientId and LoginId, and the pseudo
    /// columns, all but LoginId ending in _p.
    /// </summary>
    static nBl() {

      c = new HzM();
      c.q(HzG.cK, new string[] { "yyyy-MM-dd'T'HH:mm:sszzz" });
      c.q(HzG.bR, 
      HMz.Jh(""));
      c.q(HzG.iE, "*");
      c.q(HzG.Q, false);
      c.q(HzG.T, true);
      c.q(HzG.P, true);
      c.q(HzG.g, typeof(ndd));
      c.q(HzG.fo, HTV.bos);
      c.q(HzG.UserProperties, new string[] { "OAuthClientId", "LoginId" });
      c.q(HzG.PseudoColumns, new string[] { "LoginId", "IataCode_p", "MerchantType_p", "MerchantID_p", "Zip_p", "Relevance_p", "Name_p", "Address_p", "McCode_p", "TaxId_p", "Address2_p", "Country_p", "PaidDateBefore_p", "CreateDateBefore_p", "HasImages_p", "ProcessingPaymentDateBefore_p", "EntryTransactionDateBefore_p", "ExpenseTypeCode_p", "SubmitDateAfter_p", "UserDefinedDateBefore_p", "BatchID_p", "ProcessingPaymentDateAfter_p", "ModifiedDateBefore_p", "PaymentType_p", "UserDefinedDateAfter_p", "HasAttendees_p", "PaidDateAfter_p", "ExpenseGroupConfigID_p", "IsTestUser_p", "HasBillableExpenses_p", "HasVAT_p", "ReimbursementMethod_p", "AttendeeTypeCode_p", "ModifiedDateAfter_p", "CreateDateAfter_p", "SubmitDateBefore_p", "CountryCode_p", "EntryTransactionDateAfter_p", "VendorName_p", "OpportunityType_p", "TripId_p", "ToUtc_p", "FromUtc_p", "City_p", "AttendeeID_p", "Modifiedafter_p", "ReportID_p", "ItemizationID_p" });
      // Ten keys are registered: nine share one prefix, and COREOPS.CREATESCHEMA stands alone.
      U.dW("MELMETRO.CONCURADOOPS.SELECT", typeof(nBO));
      U.dW("MELMETRO.CONCURADOOPS.INSERT", typeof(ndJ));
      U.dW("MELMETRO.CONCURADOOPS.DELETE", typeof(ndI));
      U.dW("MELMETRO.CONCURADOOPS.UPDATE", typeof(nBT));
      U.dW("MELMETRO.CONCURADOOPS.LISTVIEWS", typeof(ndf));
      U.dW("MELMETRO.CONCURADOOPS.LISTTABLES", typeof(ndC));
      U.dW("MELMETRO.CONCURADOOPS.LISTCOLUMNS", typeof(ndk));
      U.dW("MELMETRO.CONCURADOOPS.EXECUTEOPERATION", typeof(ndy));
      U.dW("MELMETRO.CONCURADOOPS.TESTCONNECTION", typeof(nBn));
      U.dW("COREOPS.CREATESCHEMA", typeof(zP));

    }
    /// <summary>
    /// Each object wraps the previous one, so HVz is outermost and HdT innermost; mode HzP.x adds
    /// OMC and ndR for six layers, and any other mode builds four.
    /// </summary>
    public static Ra l(ME context, HzP mode) {

      if (mode == HzP.x) {
        HdT first = new HdT(context, null);
        HdH second = new HdH(context, first);
        OMC third = new OMC(context, second);
        HnW fourth = new HnW(context, third);
        ndR fifth = new ndR(context, fourth);
        HVz outer = new HVz(context, fifth);
        return outer;
      } else {
        HdT first = new HdT(context, null);
        HdH second = new HdH(context, first);
        HnW fourth = new HnW(context, second);
        HVz outer = new HVz(context, fourth);
        return outer;
      }

    }
    public static HzM c;
  }
}
