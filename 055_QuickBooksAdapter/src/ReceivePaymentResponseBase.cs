/*
 * Shared base for receive-payment requests: it copies request inputs onto a
 * ReceivePaymentRequestBuilder, builds the applied-to lines, adds custom fields and writes results
 * back into the request context. ApplyRequestFields sets the header values and ends by calling
 * ApplyAppliedToLines, whose handling depends on GetVersionLevel. Level 0, or level 1 when
 * builder.l() returns 0, handles every entry alike; other cases find each entry by ref id and act
 * on its appliedto_behavior. ReadPaymentResults either writes one set of payment fields with
 * indexed applied-to values, or repeats the payment fields for each applied-to line.
 */
using System;
using System.Windows.Forms;
using OpenQB.QuickBooksDE;
using BKr;
using EvdeFen.Raldebex.Reckon;
using Microsoft.VisualBasic.CompilerServices;

namespace QuickBooksAdapter
{
    /// <summary>
    /// Subclasses choose the applied-to handling through GetVersionLevel, which this class reads in
    /// GetInputFieldsXml and ApplyAppliedToLines.
    /// </summary>
    internal class ReceivePaymentResponseBase : BaseRequestBuilder
    {
        /// <summary>
        /// Fields the result writers can fill. Names ending in # are written with a per-line index,
        /// and BaseRequestBuilder.H is appended last.
        /// </summary>
        public static string OutputFieldsXml = "" +
        "<output name='unusedpayment'                     desc='This property will contain the amount of the payment that was not applied to existing invoices.' />" +
        "<output name='amount'                          desc='The amount of the payment received from the Customer.' />" +
        "<output name='autoapply'                       desc='How the payment should be applied.' />" +
        "<output name='appliedtoamount#'                desc='The amount to be applied.'/>" +
        "<output name='appliedtobalanceremaining#'      desc='The balance remaining to be applied.'/>" +
        "<output name='appliedtocreditappliedamount#'   desc='The credit applied amount to be applied.'/>" +
        "<output name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.'/>" +
        "<output name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.'/>" +
        "<output name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.'/>" +
        "<output name='appliedtodiscountamount#'        desc='The discount amount to be applied.'/>" +
        "<output name='appliedtopaymentamount#'         desc='The credit memo id to be applied.'/>" +
        "<output name='appliedtorefid#'                 desc='The ref id to be applied.'/>" +
        "<output name='appliedtoreferencenumber#'       desc='The ref number to be applied.'/>" +
        "<output name='appliedtotxndate#'               desc='The txn date to be applied.'/>" +
        "<output name='appliedtotxntype#'               desc='The txn type to be applied.'/>" +
        "<output name='accountsreceivableid'            desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
        "<output name='accountsreceivablename'          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/>" +
        "<output name='customerid'                      desc='The Customer id property indicates the Customer who has purchased goods or services from the company.'/>" +
        "<output name='customername'                    desc='The Customer name property indicates the Customer who has purchased goods or services from the company.'/>" +
        "<output name='deposittoaccountid'              desc='The account that the payment should be deposited to.'/>" +
        "<output name='deposittoaccountname'            desc='The account that the payment should be deposited to.'/>" +
        "<output name='paymentmethodid'                 desc='This property is used to reference an object that is already done within QuickBooks. '/>" +
        "<output name='paymentmethodname'               desc='This property is used to reference an object that is already done within QuickBooks. '/>" +
        "<output name='memo'                            desc='A memo to appear on internal reports.'/>" +
        "<output name='exchangerate'                    desc='The exachange rate of the payment currency to the home currency.' />" +
        "<output name='totalamountinhomecurrency'       desc='The total amount in home currency.' />" +
        "<output name='id'                              desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. '/>" +
        "<output name='txnnumber'                       desc='The transaction number.' />" +
        "<output name='referencenumber'                 desc='This is the reference number assigned to a transaction. '/>" +
        "<output name='timecreated'                     desc='The time the payment was created.'/>" +
        "<output name='timemodified'                    desc='The time the payment was modified.'/>" +
        "<output name='date'                            desc='The date of the transaction.'/>" +
        BaseRequestBuilder.H;

        /// <summary>
        /// The appliedto_behavior entry is included only when GetVersionLevel() returns 1, so a
        /// handler at level 0 does not list it.
        /// </summary>
        protected internal virtual string GetInputFieldsXml() {
            string message = "" +
            "<input name='customername'               desc='The name of the customer. Either id or name must be provided.' />" +
            "<input name='customerid'                      desc='The id of the customer. Either id or name must be provided.' />" +
            "<input name='autoapply'                       desc='How the payment should be applied.' value='ExistingTransactions,FutureTransactions,Custom' />" +
            "<input name='appliedtorefid#'                 desc='The ref id to be applied. In a ReceivePayment message, each AppliedTo aggregate represents the transaction that this part of the payment is being applied to.' />" +
            "<input name='appliedtocreditappliedamount#'   desc='The credit applied amount to be applied.' />" +
            "<input name='appliedtocreditmemoid#'          desc='The credit memo id to be applied.' />" +
            "<input name='appliedtodiscountaccountid#'     desc='The discount account id to be applied.' />" +
            "<input name='appliedtodiscountaccountname#'   desc='The discount account name to be applied.' />" +
            "<input name='appliedtodiscountamount#'        desc='The discount amount to be applied.' />" +
            "<input name='appliedtopaymentamount#'         desc='The payment amount to be applied.' />" + (GetVersionLevel() == 1 ? "<input name=appliedto_behavior#  desc='The behavior for the appliedto. This is required for updating appliedto. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
            "<input name='accountsreceivableid'            desc='A reference to the Accounts Receivable account where the money received from this transaction will go. This may be done with its Id or its full Name.' />" +
            "<input name='accountsreceivablename'          desc='A reference to the Accounts Receivable account where the money received from this transaction will go. This may be done with its Id or its full Name.' />" +
            "<input name='deposittoaccountid'              desc='The account id that the payment should be deposited to.' />" +
            "<input name='deposittoaccountname'            desc='The account name that the payment should be deposited to.' />" +
            "<input name='memo'                            desc='A memo to appear on internal reports.' />" +
            "<input name='exchangerate'                    desc='The exachange rate of the payment currency to the home currency.' />" +
            "<input name='totalamountinhomecurrency'       desc='The total amount in home currency.' />" +
            "<input name='referencenumber'                 desc='The number of the ReceivePayment' />" +
            "<input name='paymentmethodid'                 desc='The id of the paymentmethod to update.' />" +
            "<input name='paymentmethodname'               desc='A reference to the method of payment used. e.g. Cash.' />" +
            "<input name='date'                            desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02.' />";

            return message;
        }

        protected internal void ApplyAppliedToLines(RequestContext context, ReceivePaymentRequestBuilder builder)
        {
            string[] ala = null;

            // The entry count is taken from appliedtorefid alone. Every other applied-to field is
            // read at the same index, so values beyond that count are never read.
            int cou = context.DV("appliedtorefid");

            int kind;
            // kind picks the path. Level 0 gives 0. Level 1 gives 0 only when builder.l() returns
            // 0, and gives 1 otherwise. Any other level gives 1. For example, level 1 with
            // builder.l() returning 3 gives kind 1.
            bool flagIfQBFile = GetVersionLevel() == 0;
            if (flagIfQBFile) {
                kind = 0;
            } else {
                kind = GetVersionLevel() == 1 && builder.l() == 0 ? 0 : 1;
            }

            if (kind == 1)
            {
                // Records the existing ref ids before any edits, so the absent-line pass compares
                // against the lines as they were loaded.
                ala = new string[builder.l()];

                int i = 0;
                while( i < builder.l()) {
                    ala[i] = builder.aV(i);
                    i++;
                }
            }
            else if (kind == 0)
            {
                // On kind 0 builder.Y() is called once before the loop and ala stays null, which
                // keeps both the absent-line pass and the last-line check from running.
                builder.Y();
            }

            // delIds collects comma-terminated ref ids for entries whose behavior is not ADD; for
            // example, UPDATE on 5 then DELETE on 9 gives "5,9,".
            string delIds = "";

            int j = 0;
            while (j < cou)
            {
                string refid = context.yb("appliedtorefid",j);
                string idap = context.yb("appliedtocreditappliedamount", j);
                string cid = context.yb("appliedtocreditmemoid", j);
                string did = context.yb("appliedtodiscountaccountid", j);
                string den = context.yb("appliedtodiscountaccountname", j);
                string damount = context.yb("appliedtodiscountamount", j);
                string appAmount = context.yb("appliedtopaymentamount", j);
                string behavior = context.yb("appliedto_behavior", j);


                // lnId defaults to the entry index j, which the kind 0 path uses as is; kind 1
                // replaces it with a located or newly added index.
                int lnId = j;

                if (kind == 1)
                {
                    // On kind 1 every entry needs appliedto_behavior. The comparison ignores case,
                    // and any value other than ADD or DELETE is handled like an update.
                    if (StringHelper2.No(behavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500",
                            "The {0} must be specified for Update items.",
                            new object[]{
                                "appliedto_behavior"
                            });
                    }
                    if (behavior.ToUpper().Equals("ADD"))
                    {
                        // lnId takes the value of builder.l() before builder.B() is called; for
                        // example, when builder.l() returns 3, the fields below go to index 3.
                        lnId = builder.l();
                        builder.B();
                    }
                    else
                    {
                        // For UPDATE and DELETE the ref id is recorded so the absent-line pass
                        // keeps that line. A ref id with no current line gets a new line appended
                        // at the end.
                        delIds += refid + ",";
                        // string.Equals here is case-sensitive and the loop stops at the first
                        // match, so with duplicate ref ids only the earliest index is used.
                        int i;
                        for (i = 0; i < builder.l(); i++)
                        {
                            if (string.Equals(builder.aV(i), refid))
                            {
                                lnId = i;
                                break;
                            }
                        }
                        if (i == builder.l()) {
                            lnId = i;
                            builder.B();
                        }
                    }
                    // A DELETE entry passes the located index to builder.aS and moves to the next
                    // entry without setting any of its amounts or ids.
                    if (behavior.ToUpper().Equals("DELETE"))
                    {
                        builder.aS(lnId);
                        j++;
                        continue;
                    }
                }
                else if (kind == 0)
                {
                    // On kind 0 a non-empty autoapply other than exactly Custom (case-sensitive,
                    // so "custom" fails) is rejected. Because the check sits inside the loop, it
                    // applies only when at least one applied-to entry exists.
                    if (!StringHelper2.No(context.DZ("autoapply")) && !context.DZ("autoapply").Equals("Custom"))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500","AutoApply must be set to Custom if ApplyTo level details are specified when inserting a ReceivePayment!", new object[0]);
                    }
                    builder.B();
                }

                // Each field is set only when d accepts its value, so an omitted field causes no
                // setter call for that index.
                if (d(refid)) {
                    builder.g(lnId, refid);
                }
                if (d(idap)) {
                    builder.Y(lnId, fB(idap, 2));
                }
                if (d(cid)) {
                    builder.x(lnId, cid);
                }
                if (d(did)) {
                    builder.P(lnId, did);
                }
                if (d(den)) {
                    builder.m(lnId, den);
                }
                if (d(damount)) {
                    builder.v(lnId, fB(damount,2));
                }
                if (d(appAmount)) {
                    builder.q(lnId, fB(appAmount, 2));
                }

                j++;
            }

            // Runs only on kind 1, when deleteabsentlines, lowercased, contains
            // receivepaymentlineitems. For each id recorded before the edits that is not in
            // delIds, the first index whose builder.aV still equals it is passed to builder.aS.
            // For example, existing ids 4 and 7 with only 7 named removes the one with 4. Entries
            // added by ADD are not in ala and so are kept.
            if (kind == 1 && !StringHelper2.No(context.DZ("deleteabsentlines")))
            {
                string moveType = context.DZ("deleteabsentlines").ToLower();

                if (moveType.Contains("receivepaymentlineitems"))
                {
                    for (int i = 0; i < ala.Length; i++)
                    {
                        string temp = ala[i];
                        // The whole id is searched between commas in the comma-joined id list.
                        // For example, with delIds "120," an existing id "12" is removed.
                        if (("," + delIds).IndexOf("," + temp + ",") == -1)
                        {
                            for (int k = 0; k < builder.l(); k++)
                            {
                                if (temp.Equals(builder.aV(k)))
                                {
                                    builder.aS(k);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // Applies only at level 1: when entries existed before the edits (ala non-empty) and
            // builder.l() now returns 0, the request is rejected.
            if (GetVersionLevel() == 1 && builder.l() == 0 && ala != null && ala.Length > 0) {
                throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
            }
        }

        /// <summary>
        /// Each header input is copied only when d accepts it. The name and id of the customer,
        /// receivable account, deposit account and payment method are passed independently, so both
        /// may be set.
        /// </summary>
        protected internal void ApplyRequestFields(RequestContext context, ReceivePaymentRequestBuilder builder)
        {
            string cn = context.DZ("customername");
            if (d(cn)) {
                builder.yH(cn);
            }

            string ci = context.DZ("customerid");
            if (d(ci)) {
                builder.yj(ci);
            }

            string amount = context.DZ("amount");
            if (d(amount) ) {
                builder.aU(fB(amount, 2));
            }

            // autoapply must match one of three exact, case-sensitive strings; any other non-empty
            // value is ignored without error.
            string aa = context.DZ("autoapply");
            if (!StringHelper2.No(aa))
            {
                if (aa.Equals("ExistingTransactions"))
                {
                    builder.yX(KnN.gfL);
                }
                else if (aa.Equals("FutureTransactions"))
                {
                    builder.yX(KnN.gfM);
                }
                else if (aa.Equals("Custom"))
                {
                    builder.yX(KnN.gfN);
                }
            }
            
            string ari = context.DZ("accountsreceivableid");
            if (d(ari)) {
                builder.yM(ari);
            }
            string arn = context.DZ("accountsreceivablename");
            if (d(arn)) {
                builder.yG(arn);
            }

            string dtaid = context.DZ("deposittoaccountid");
            if (d(dtaid)) {
                builder.ya(dtaid);
            }
            string dtan = context.DZ("deposittoaccountname");
            if (d(dtan)) {
                builder.yy(dtan);
            }
            string memo = context.DZ("memo");
            if (d(memo)) {
                builder.yQ(memo);
            }

            string no = context.DZ("referencenumber");
            if (d(no)) {
                builder.yC(no);
            }

            string pmn = context.DZ("paymentmethodname");
            if (d(pmn)) {
                builder.yI(pmn);
            }

            string pmi = context.DZ("paymentmethodid");
            if (d(pmi))
            {
                builder.yp(pmi);
            }

            string date = context.DZ("date");
            if (d(date) ) {
                builder.yL(s(date));
            }
            // Applied-to lines are handled last. Any bad-request error thrown there reaches
            // InsertReceivePayment before builder.JM() is called.
            ApplyAppliedToLines(context,builder);
        }

        protected internal void ApplyCustomFields(RequestContext context, ReceivePaymentRequestBuilder builder)
        {
            int nu = context.DV("customfield_name");

            bool flag = false;
            // IncludeRetElements is set on every call, even with no custom fields. yT is called
            // with builder.JG() before the loop when the count is positive, and called again
            // afterwards only if at least one non-empty name reached builder.f.
            builder.ye("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            if (nu > 0) {
                builder.yT(builder.JG());
            }
            for (int i = 0; i < nu; i++)
            {
                // Entries with an empty name are skipped along with their values, and a null value
                // is sent as an empty string.
                string dn = context.yb("customfield_name", i);
                if (!StringHelper2.No(dn))
                {
                    string dv = context.yb("customfield_value", i);
                    dv = dv != null ? dv : "";
                    builder.f(dn,dv);
                    flag = true;
                }
            }
            if (flag) {
                builder.yT(builder.JG());
            }
        }

        protected internal void ReadPayments(RequestContext context, ReceivePaymentRequestBuilder builder, string message)
        {
            // A new StringSet is passed as the field filter; WritePaymentFields writes every
            // filtered field when its flSize is 0.
            ReadPaymentsWithFields(context,builder,"", new StringSet<string>());
        }

        protected internal void ReadPaymentsWithFields(RequestContext context, ReceivePaymentRequestBuilder builder, string message, StringSet<string> fsl)
        {
            ReadPaymentResults(context, builder, "", "", fsl);
        }

        protected internal void ReadPaymentResults(RequestContext context, ReceivePaymentRequestBuilder builder, string message, string next, StringSet<string> fsl)
        {
            Y(context, null, builder.JB());

            gih = true;

            string ot = context.DZ("outputitem");

            // Unless outputitem is exactly applyto (case-sensitive), the payment fields are
            // written once, followed by each applied-to value at its own index, then rows@next and
            // a yF call with the message. With applyto, WriteAppliedToLines repeats the payment
            // fields for each line instead.
            if (StringHelper2.No(ot) || !ot.Equals("applyto"))
            {
                WritePaymentFields(context, builder, fsl);
                WriteAppliedToLines(context, builder, false, next, fsl);

                context.yw("rows@next", next);

                context.yF(message, null);
            }
            else
            {
                WriteAppliedToLines(context, builder, true, next, fsl);
            }
        }

        private void WritePaymentFields(RequestContext context, ReceivePaymentRequestBuilder builder, StringSet<string> fsl)
        {
            // A filtered field is written when flSize is 0 or fsl contains its name. For example,
            // with fsl holding only Memo, just memo and autoapply are written here, because
            // autoapply ignores the filter.
            int flSize = fsl.l();

            if (!(flSize != 0 && !fsl.Contains("TxnID")))
            {
                context.yw("id", builder.JG());
            }
            if (!(flSize != 0 && !fsl.Contains("RefNumber")))
            {
                context.yw("referencenumber", builder.Jl());
            }
            if (!(flSize != 0 && !fsl.Contains("UnusedPayment")))
            {
                context.yw("unusedpayment", builder.Jv());
            }
            if (!(flSize != 0 && !fsl.Contains("TotalAmount")))
            {
                context.yw("amount", builder.J());
            }
            if (!(flSize != 0 && !fsl.Contains("TxnNumber")))
            {
                context.yw("txnnumber", builder.ye("TransactionNumber"));
            }
            if (!(flSize != 0 && !fsl.Contains("Memo")))
            {
                context.yw("memo", builder.O());
            }
            // autoapply ignores fsl and is written only when builder.q() equals one of the three
            // values that ApplyRequestFields maps.
            if (builder.q() == KnN.gfL)
            {
                context.yw("autoapply", "ExistingTransactions");
            }
            else if (builder.q() == KnN.gfM)
            {
                context.yw("autoapply", "FutureTransactions");
            }
            else if (builder.q() == KnN.gfN)
            {
                context.yw("autoapply", "Custom");
            }

            if (!(flSize != 0 && !fsl.Contains("ARAccountRef")))
            {
                context.yw("accountsreceivablename", builder.x());
                context.yw("accountsreceivableid", builder.v());
            }
            if (!(flSize != 0 && !fsl.Contains("CustomerRef")))
            {
                context.yw("customername", builder.i());
                context.yw("customerid", builder.P());
            }
            if (!(flSize != 0 && !fsl.Contains("DepositToAccountRef")))
            {
                context.yw("deposittoaccountname", builder.c());
                context.yw("deposittoaccountid", builder.u());
            }
            if (!(flSize != 0 && !fsl.Contains("PaymentMethodRef")))
            {
                context.yw("paymentmethodname", builder.JJ());
                context.yw("paymentmethodid", builder.JS());
            }
            // The next five fields also need a non-empty value. Because && binds tighter than ||,
            // each condition reads as !((filtered out) || empty).
            if (!(flSize != 0 && !fsl.Contains("ExchangeRate") || StringHelper2.No(builder.ye("ExchangeRate"))))
            {
                context.yw("exchangerate", builder.ye("ExchangeRate"));
            }
            if (!(flSize != 0 && !fsl.Contains("TotalAmountInHomeCurrency") || StringHelper2.No(builder.ye("TotalAmountInHomeCurrency"))))
            {
                context.yw("totalamountinhomecurrency", builder.ye("TotalAmountInHomeCurrency"));
            }
            if (!(flSize != 0 && !fsl.Contains("TimeCreated") || StringHelper2.No(builder.ye("TimeCreated"))))
            {
                context.yw("timecreated", builder.ye("TimeCreated"));
            }
            if (!(flSize != 0 && !fsl.Contains("TimeModified") || StringHelper2.No(builder.ye("TimeModified"))))
            {
                context.yw("timemodified", builder.ye("TimeModified"));
            }
            if (!(flSize != 0 && !fsl.Contains("TxnDate") || StringHelper2.No(builder.Jk())))
            {
                context.yw("date", builder.Jk());
            }
            A(context, builder.JB());
        }

        private void WriteAppliedToLines(RequestContext context, ReceivePaymentRequestBuilder builder, bool flapply, string next, StringSet<string> fsl)
        {
            // inx starts at -1, so without flapply three lines get indexes 0, 1 and 2. With
            // flapply every line uses index 0, because each line is followed by the payment
            // fields, rows@next and context.FI().
            int inx = -1;
            int count = builder.l();

            for (int i = 0; i < count; i++)
            {
                if (flapply) {
                    inx = 0;
                } else {
                    inx++;
                }
                if (!StringHelper2.No(builder.aC(i))) {
                    context.Xy("appliedtoamount", builder.aC(i) ,inx);
                }

                if (!StringHelper2.No(builder.aL(i))) {
                    context.Xy("appliedtobalanceremaining", builder.aL(i), inx);
                }
                if (!StringHelper2.No(builder.ae(i))) {
                    context.Xy("appliedtocreditappliedamount", builder.ae(i), inx);
                }

                // Credit memo id, discount account id and name, ref id, reference number and txn
                // type are written even when empty. The amounts and the txn date are written only
                // when non-empty.
                context.Xy("appliedtocreditmemoid", builder.aT(i), inx);

                context.Xy("appliedtodiscountaccountid", builder.aD(i), inx);
                context.Xy("appliedtodiscountaccountname", builder.ab(i), inx);
                if (!StringHelper2.No(builder.aw(i)))
                {
                    context.Xy("appliedtodiscountamount", builder.aw(i),inx);
                }
                if (!StringHelper2.No(builder.aF(i)))
                {
                    context.Xy("appliedtopaymentamount", builder.aF(i), inx);
                }
                context.Xy("appliedtorefid", builder.aV(i), inx);
                context.Xy("appliedtoreferencenumber", builder.aZ(i), inx);
                if (!StringHelper2.No(builder.yo(i)))
                {
                    context.Xy("appliedtotxndate", builder.yo(i), inx);
                }
                context.Xy("appliedtotxntype", builder.yk(i), inx);

                // With flapply, the payment fields follow each line's values, so every line
                // carries the full payment header and the same rows@next value.
                if (flapply)
                {
                    WritePaymentFields(context, builder, fsl);
                    context.yw("rows@next", next);
                    context.FI();
                }

            }
        }
    }
}
