/*
 * Turns an association request into settings for a follow-up call. v reads the source table's
 * column metadata to find its key type and the navigation column for the requested property, then
 * reads the target table's key type. It writes the version, source and destination ids and the
 * method into q, then hands q and this instance to context.IX. bG runs k before v on the same
 * context.
 */
namespace cao220y
{
    internal class Cus : CuD, tGa, tzy
    {
        /// <summary>
        /// This bool hides the inherited d: the class reaches the inherited member as base.d, while
        /// this.d and plain d mean this flag, which v passes to CuD.i and tvk.A.
        /// </summary>
        protected internal bool d = false;
        protected internal bool s = true;

        public string bz() { var result = ""; return result; }

        public void bG(sns context) { this.k(context); this.v(context); }

        public void v(sns context)
        {
            var firstAllowed = base.d.bL(tQn.i);
            var secondAllowed = base.d.bL(tQn.K);
            // Both base.d.bL results must be true; otherwise the call fails before any metadata is
            // read, with an error naming CreateAssociation.
            if (!(firstAllowed && secondAllowed)) { throw tWf.N("CreateAssociation", "The provider does not allow the \"{0}\" operation.", new object[] { "CreateAssociation" }); }
            var fromTable = fej.UV("fromtable");
            var columns = tvk.o(base.d, fromTable);
            var fromKeyType = "";
            var toKeyType = "";
            var targetTable = "";
            var navProperty = context.UV("tonavigationproperty");
            var isCollection = false;
            // There is no break, so when several entries qualify the last key entry sets
            // fromKeyType, and the last navigation entry matching navProperty under tEv.Ay sets
            // targetTable and isCollection.
            for (var i = 0; i < columns.Length; i++)
            {
                if (columns[i].nc()) { fromKeyType = columns[i].cl("other:internaldatatype"); continue; }
                if (tEv.Au(columns[i].cl("other:isnavigation"), false) && tEv.Ay(columns[i].cl("other:internalcolumnname"), navProperty)) { targetTable = columns[i].cl("other:navgationreftable"); isCollection = tEv.Au(columns[i].cl("other:naviscollection"), false); continue; }
            }
            if (tEv.Un(this.fek)) { this.fek = this.q.UK("url"); }
            if (tEv.Un(targetTable)) { throw new tmi("500", "Unable to perform an association on [" + navProperty + "]. Could not identify a matching EntitySet to reference the existing entity from."); }
            var destinationBase = this.s ? CuD.i(this.fek, targetTable, context, this.d) : this.fek + targetTable;
            var sourceBase = this.s ? CuD.i(this.fek, fromTable, context, this.d) : this.fek + fromTable;
            try
            {
                columns = tvk.o(base.d, targetTable);
                for (var i = 0; i < columns.Length; i++)
                {
                    if (columns[i].nc()) { toKeyType = (columns[i].cl("other:internaldatatype")); break; }
                }
            }
            catch (tmi ex)
            {
                // Only the exact formatted column-retrieval message for this target table is
                // tolerated, falling back to Edm.String for the destination key; any other tmi
                // error propagates.
                if (tEv.Ay(tEv.tM(ex), tWf.J("Unable to retrieve columns for table [{0}].", new object[] { targetTable }))) { toKeyType = "Edm.String"; }
                else { throw ex; }
            }
            // Either setting turns conversion on: convertdatetimetogmt is read first and
            // ConvertToGMT only when that is false, so false plus true gives true.
            var convertToGmt = base.d.jw("convertdatetimetogmt", false) ? base.d.jw("convertdatetimetogmt", false) : base.d.jw("ConvertToGMT", false);
            var version = this.D();
            this.q.eG("odataversion", (this.D()).ToString().Replace(',', '.'));
            this.i(this.q, tvk.A(context, fromTable, d));
            if (!tEv.Un(context.UV("UrlId"))) { q.eG("sourceid", context.UV("UrlId")); }
            else { q.eG("sourceid", sourceBase + "(" + this.E(fromKeyType, context.UV("fromid"), version, "", convertToGmt, C(), o(), L(), "", true) + ")/"); }
            this.q.eG("destinationentityset", navProperty);
            if (!tEv.Un(context.UV("ToUrlId"))) { q.eG("destinationid", context.UV("ToUrlId")); }
            else { q.eG("destinationid", destinationBase + "(" + this.E(toKeyType, context.UV("toid"), version, "", convertToGmt, C(), o(), L(), "", true) + ")/"); }
            // An explicit method is upper-cased, so post becomes POST; without one, PUT is set
            // only for a single-valued navigation, and a collection navigation leaves method
            // unset.
            if (!tEv.Un(context.UV("method"))) { q.eG("method", context.UV("method").ToUpper()); }
            else { if (!isCollection) { q.eG("method", "PUT"); } }
            context.IX((tGa)new Cxa(), this.q, (tzy)this);
        }

        public string E(string dataType, string value, double version, string enumType, bool convertToGmt, string optionA, string optionB, string optionC,
 string optionD, bool flag)
        {
            var literal = CRx.b(dataType, value, version, enumType, convertToGmt, optionA, optionB, optionC, optionD, flag);
            return literal;
        }

        public void bt(sQO item) { fej.af(); }
    }
}
