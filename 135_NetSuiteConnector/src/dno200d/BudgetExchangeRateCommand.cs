/*
 * Builds a budgetExchangeRateFilter XML fragment from the where-clause ids Period_InternalId,
 * FromSubsidiary_InternalId and ToSubsidiary_InternalId. It stores the fragment in cmp under
 * "filters" and passes control to h with an eBo operation and this object as the row callback. ME
 * copies each row it receives onto cmo.
 */
namespace dno200d {

    internal class BudgetExchangeRateCommand : eAA, LF, qj {
        public void oo(wvy request)
        {
            this.e(request);

            // Budget exchange rates can only be retrieved with a select request.
            bool isSelect = E.n() == xrm.d;
            if (!isSelect) throw evU.q("500", "Unsupported request: {0}.", E.l());

            string period = Uj.ch(E.I().dZ(), "Period_InternalId");
            // The period element is always emitted: when Av.ky holds for the looked-up id,
            // internal id "1" is used instead.
            if (Av.ky(period)) period = "1";

            period = Av.Py("        <platformCore:period internalId=\"{0}\"/>\r\n", Av.eD(period));

            string fromSubsidiary = Uj.ch(E.I().dZ(), "FromSubsidiary_InternalId");

            if (!Av.ky(fromSubsidiary)) fromSubsidiary = Av.Py("        <platformCore:fromSubsidiary internalId=\"{0}\"/>\r\n", Av.eD(fromSubsidiary));
            else fromSubsidiary = "";

            string toSubsidiary = Uj.ch(E.I().dZ(), "ToSubsidiary_InternalId");

            if (!Av.ky(toSubsidiary)) toSubsidiary = Av.Py("        <platformCore:toSubsidiary internalId=\"{0}\"/>\r\n", Av.eD(toSubsidiary));
            else toSubsidiary = "";

            // A subsidiary part that failed its check is an empty string, so with only a period id
            // the filter holds just the period line.
            string filters = Av.PJ("      <budgetExchangeRateFilter>\r\n" + "{0}{1}{2}" + "      </budgetExchangeRateFilter>\r\n", period, fromSubsidiary, toSubsidiary);

            cmp.XP("filters", filters);

            // Execute the query.
            this.cmn.Clear();
            this.h(new eBo(), request, cmp, this);
        }

        public string oJ()
        {
            string metadata = "";
            return metadata;
        }

        public void ME(whK b)
        {
            cmo.bg().HJ(true);
            cmo.bg().Hv(b.bP());
            cmo.bg().Hy(b.bw());
            cmo.bt();
        }
    }
}
