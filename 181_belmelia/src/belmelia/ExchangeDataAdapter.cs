/*
 * Two internal classes that turn a parsed SQL-style statement into Exchange Web Services request
 * pieces. AUB.Wf stores a connection, fills request values (url, folder name, item id, change key)
 * and passes an AvO, those values and itself to the connection's IH. AUB.Nf copies response fields
 * back onto the connection. AUr walks the statement given at construction and returns text pieces:
 * a comma-joined list, parent folder ids, a "names|values" pair, a SortOrder element and a
 * Restriction body; it records matched values in two QOF maps read back through D and o.
 * Restriction building keeps flags in fields across its recursive calls, so left-then-right order
 * and reuse of one AUr instance affect the output.
 */
using cS;
using cS.eI;
using ceo.eE;
using System;
using System.Linq;
using ceo041q;
using cSDaTYpES = cS.DaTYpES;
using System.Windows.Forms;
using cSUTILITIES = cS.uTILITIES;
using belmelia;
namespace belmelia
{
    /// <summary>
    /// Handles a single item request: Wf must run before Nf, because Nf writes to the connection
    /// that Wf stores.
    /// </summary>
    internal class AUB : AUI, Yl, zY
    {
        /// <summary>
        /// Set only by Wf; Nf uses it without a null check.
        /// </summary>
        private QQU connection;

        public void Wf(QQU conn)
        {
            connection = conn;
            this.L(conn, true);

            this.K.c(eax.s().PS());

            // Both values come from the same K.D() source and are cast to string, so a non-string
            // value there throws InvalidCastException before any request value is set.
            string EntryIDorChangeKey = (string)this.K.D().w("itemchangekey");
            string EntryID = (string)this.K.D().w("itemid");

            // The url value is the connection's "server" option, and the folder name is
            // lower-cased before it is stored.
            R.gx("url", this.connection.OO("server"));
            R.gx("foldername", eay.ToLower());
            R.gx("itemid", EntryID);

            //When no change key was given, it is looked up from the item id.
            bool Specifiedchangekey = !rH.Le(EntryIDorChangeKey);
            // Both branches set itemchangekey, so the request always carries that key; when the
            // given value is not used, it is replaced by the result of this.e with the folder name
            // and item id.
            if (Specifiedchangekey)
            {
                R.gx("itemchangekey", EntryIDorChangeKey);
            }
            else
            {
                R.gx("itemchangekey", this.e(eay, EntryID));
            }

            // The order is: clear U, call u(), then issue IH with a new AvO, the values in R and
            // this object.
            base.U.Clear();
            u();
            connection.IH(new AvO(), R, this);
        }

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string WI()
        {
            string LocateXML = "";
            return LocateXML;
        }

        public void Nf(QdM m)
        {
            bool addcolumn = !(rH.Le(m.BI("ResponseCode")));
            if (addcolumn)
            {
                connection.gC("ResponseCode", m.BI("ResponseCode"));
            }
            addcolumn = !(rH.Le(m.BI("ResponseClass")));
            if (addcolumn)
            {
                connection.gC("ResponseClass", m.BI("ResponseClass"));
            }
            addcolumn = !(rH.Le(m.BI("MessageText")));
            if (addcolumn)
            {
                connection.gC("MessageText", m.BI("MessageText"));
            }

            // The row count is fixed at "1" and is not taken from the response.
            connection.gC("@affectedrows", "1");
            connection.mW();
        }
    }


    //Class for building the ews restriction, sort order and field values of a statement
    internal class AUr : Fd
    {
        /// <summary>
        /// Selects which statement parts e() and n() read: e() reacts to values 1, 6, 3 and 4, and
        /// n() reacts only to 6.
        /// </summary>
        private vUl operationType;
        //Set when the operator of the current filter is LIKE.
        private bool isLikeOperator;

        /// <summary>
        /// Cleared at the start of every F(QdM) call and set by BuildRestriction when a calendar
        /// "start" bound is found; together with hasCalendarEnd it decides whether later predicates
        /// are dropped.
        /// </summary>
        private bool hasCalendarStart;

        /// <summary>
        /// Counterpart of hasCalendarStart for the "end" bound; it is also cleared only by F(QdM).
        /// </summary>
        private bool hasCalendarEnd;

        /// <summary>
        /// When true, GetEwsOperator returns "EXEC MODEL" instead of throwing, and a LIKE value
        /// with only a leading '%' makes BuildRestriction return false instead of throwing.
        /// </summary>
        private bool isMetadataStatement;

        /// <summary>
        /// Set by the first impersonationuser predicate. Nothing in this class clears it, so a
        /// second such predicate throws OW, in the same F(QdM) call or in a later one on the same
        /// instance.
        /// </summary>
        private bool impersonationUserSet;

        /// <summary>
        /// Held from construction. F() and w() check it for null, but e(), s(), n() and F(QdM)
        /// dereference it directly, so those methods need a non-null statement.
        /// </summary>
        private HYx statement = null;

        /// <summary>
        /// Column definitions are scanned through q(): they supply the canonical column name,
        /// fieldURI, field index, type, filterable flag, supported operators and enum values.
        /// </summary>
        private pd table = null;
        /// <summary>
        /// Filled by i() with each written field name and its formatted value, and exposed through
        /// o().
        /// </summary>
        private QOF fieldValues = new QOF();
        /// <summary>
        /// Filled by BuildRestriction with each translated predicate, and by c() with equality
        /// predicates; exposed through D().
        /// </summary>
        private QOF filterValues = new QOF();
        /// <summary>
        /// Mirrors the last IsSingleRowFetch value that BuildRestriction wrote to bQO. The And/Or
        /// handling reads it after each child to learn what that child set.
        /// </summary>
        private bool isSingleRowFetch = false;

        /// <summary>
        /// Only stores its arguments; it does no validation or null checks.
        /// </summary>
        public AUr(HYx eST, pd mbst, vUl operationtype, bool isMetadataStmt)
        {
            statement = eST;
            table = mbst;
            this.operationType = operationtype;
            this.isMetadataStatement = isMetadataStmt;
        }

        /// <summary>
        /// Joins o(i) of statement.c() for each index below r(), with a comma between entries.
        /// Three entries a, b, c give "a,b,c". A null statement, a null c() or zero entries give
        /// "".
        /// </summary>
        public string F()
        {
            string LocateXML = "";

            bool addcolumn = !(this.statement == null);
            if (addcolumn)
            {
                addcolumn = !(this.statement.c() == null);
                if (addcolumn)
                {
                    for (int i = 0; i < this.statement.c().r(); i++)
                    {
                        LocateXML += this.statement.c().o(i);
                        // The comma is added only before the last index is reached, so the result
                        // has no trailing comma.
                        addcolumn = !(i == this.statement.c().r() - 1);
                        if (addcolumn)
                        {
                            LocateXML += ",";
                        }
                    }
                }
            }

            return LocateXML;
        }

        /// <summary>
        /// Chooses where parent folder ids come from. For operation types 1, 6 and 3 with a
        /// non-null PS(), they come from the filter tree. For type 4 with a non-null Pg(), they
        /// come from the field list. In every other case the result is "".
        /// </summary>
        public string e()
        {
            QTT sB = new QTT();
            // The double negation reads: the operation type is 1, 6 or 3, and PS() is not null. If
            // PS() is null for those types, control reaches the type-4 test, which then fails.
            bool INAndQBAreNotNull = !(this.operationType != (vUl)1L && this.operationType != (vUl)6L && this.operationType != (vUl)3L) && !(this.statement.PS() == null);
            if (INAndQBAreNotNull)
            {
                // Pg() is passed along, but the filter branch of BuildParentFolderIds consults it
                // only if it reaches a null child node.
                this.BuildParentFolderIds(this.statement.PS(), sB, this.statement.Pg());
            }
            else
            {
                INAndQBAreNotNull = !(this.operationType != (vUl)4L) && !(this.statement.Pg() == null);
                if (INAndQBAreNotNull)
                {
                    this.BuildParentFolderIds(null, sB, this.statement.Pg());
                }
            }

            string text = sB.ToString();
            return text;
        }

        /// <summary>
        /// Builds the "names|values" text from Pg() whenever Pg() is not null, for any operation
        /// type; it returns "" otherwise.
        /// </summary>
        public string s()
        {
            QTT sB = new QTT();
            bool SSIsNotNull = !(this.statement.Pg() == null);
            if (SSIsNotNull)
            {
                this.i(sB, this.statement.Pg());
            }

            string text = sB.ToString();
            return text;
        }

        /// <summary>
        /// Same output as s(), but only for operation type 6. Each call to i(), through s() or n(),
        /// adds the fields to fieldValues again.
        /// </summary>
        public string n()
        {
            QTT sB = new QTT();
            bool SSNotNull = !(this.operationType != (vUl)6L || this.statement.Pg() == null);
            if (SSNotNull)
            {
                this.i(sB, this.statement.Pg());
            }

            string text = sB.ToString();
            return text;
        }

        /// <summary>
        /// Builds an m:SortOrder element from the first ORDER BY entry only. The statement is cast
        /// to Hzc, so a non-null statement of another type throws InvalidCastException. A null
        /// statement, a null Pz() or an empty list gives "".
        /// </summary>
        public string w()
        {
            QTT sB = new QTT();
            bool eSTHasOrderBy = !(this.statement == null);
            if (eSTHasOrderBy)
            {
                Hzc ay = (Hzc)this.statement;
                bool PzNotNull = !(ay.Pz() == null);
                if (PzNotNull)
                {
                    Hpd<HzO> pz = ay.Pz();

                    // Only pz.o(0) is read; any further ordering keys have no effect on the
                    // output.
                    bool PzHasOrderBy = pz.r() > 0;
                    if (PzHasOrderBy)
                    {
                        HzO eh = pz.o(0);
                        sB.BK("<m:SortOrder>");
                        // The order is Ascending only when M() is 0; every other value gives
                        // Descending.
                        string orderType = (eh.M() == 0) ? "Ascending" : "Descending";
                        sB.BK("<t:FieldOrder Order=\"" + orderType + "\">");
                        string text = eh.F();
                        string text2 = "";
                        string text3 = "";
                        vvU[] array = this.table.q();
                        for (int j = 0; j < array.Length; j++)
                        {
                            vvU ejv = array[j];
                            // The first column whose name matches the sort name through QBH.h
                            // supplies fieldURI and field index. If no column matches, both stay
                            // "" and the element below is still written, with an empty FieldURI.
                            bool SortColumnMatches = !(ejv.w() == null) && QBH.h(ejv.w(), text);
                            if (SortColumnMatches)
                            {
                                text3 = ejv.dE("other:fieldURI");
                                text2 = ejv.dE("other:fieldindex");
                                break;
                            }
                        }
                        // An index that rH.Le accepts selects the plain FieldURI form; otherwise
                        // IndexedFieldURI carries both the fieldURI and the index.
                        bool isUnindexedFieldURI = rH.Le(text2);
                        if (isUnindexedFieldURI)
                        {
                            sB.BK("<t:FieldURI FieldURI=\"" + text3 + "\" />");
                        }
                        else
                        {
                            sB.BK("<t:IndexedFieldURI FieldURI=\"" + text3 + "\" FieldIndex=\"" + text2 + "\" />");
                        }
                        sB.BK("</t:FieldOrder>");
                        sB.BK("</m:SortOrder>");
                    }
                }
            }

            string text4 = sB.ToString();
            return text4;
        }

        /// <summary>
        /// Returns the restriction body for PS(), or "" when PS() is null. The calendar flags are
        /// reset here, but isSingleRowFetch, isLikeOperator and impersonationUserSet keep their
        /// values from earlier calls.
        /// </summary>
        public string F(QdM bQO)
        {
            QTT sB = new QTT();
            this.hasCalendarStart = false;
            this.hasCalendarEnd = false;
            bool BQOIsNull = bQO == null;
            // Without a caller object, the flags and calendar values that BuildRestriction writes
            // go into this local QdW, and the caller cannot see them.
            if (BQOIsNull)
            {
                QQp qQP = new QQp();
                bQO = new QdW(qQP, true);
            }

            bool QBInCLauseIsNotNull = !(this.statement.PS() == null);
            if (QBInCLauseIsNotNull)
            {
                this.BuildRestriction(this.statement.PS(), sB, bQO);
            }

            string text = sB.ToString();
            return text;
        }

        /// <summary>
        /// Writes "names|values" for the field list SS. Two fields named Subject and Body produce
        /// "Subject,Body|" followed by their two formatted values in the same order. Each written
        /// pair is also stored in fieldValues.
        /// </summary>
        public void i(QTT XMLHeader, Hpd<HYY> SS)
        {
            string text = "";
            string text2 = "";
            using (HpO<HYY> enumerator = SS.M())
            {
                while (enumerator.MoveNext())
                {
                    HYY ESTSST = enumerator.Current;
                    // Entries of type HYp contribute nothing; the empty branch just moves to the
                    // next entry.
                    bool ESssTisSSTTypeSQLComment = ESTSST is HYp;
                    if (ESssTisSSTTypeSQLComment)
                    {
                    }
                    else
                    {
                        string text3 = ESTSST.c();
                        vvU[] array = this.table.q();
                        for (int i = 0; i < array.Length; i++)
                        {
                            vvU ejv = array[i];
                            // When a table column matches through QTA.c, the name is replaced by
                            // the table's own spelling, and the first match wins. Later checks and
                            // the output use that spelling.
                            bool fieldNameEqualsSortName = QTA.c(text3, ejv.w());
                            if (fieldNameEqualsSortName)
                            {
                                text3 = ejv.w();
                                break;
                            }
                        }
                        // parentfolderid is never written as a field, because e() reads it from
                        // this same list as the folder id for operation type 4.
                        bool FieldNameEquals = QTA.c(text3, "parentfolderid");
                        if (FieldNameEquals)
                        {
                            continue;
                        }
                        string text4;
                        try
                        {
                            // Any exception during evaluation, including the column lookup in the
                            // boolean test, is rethrown as OW "The value can not be evaluated",
                            // and the original exception is not kept.
                            text4 = ESTSST.PQ().PE().F().ToString();
                            //Boolean handling for the value.
                            bool ESTTypeAndCSTypeMisMatched = ESTSST.PQ().PE().X() == (vUW)3L || this.table.A(text3).Y() == 3L;
                            // The value is rewritten to the literal "true" or "false" when either
                            // the evaluated value type or the column type is 3; rH.DF with default
                            // false picks which literal.
                            if (ESTTypeAndCSTypeMisMatched)
                            {
                                text4 = (rH.DF(text4, false) ? "true" : "false");
                            }

                        }
                        catch (Exception)
                        {
                            throw new OW("BuildExchangeData", "The value can not be evaluated");
                        }
                        // A value that rH.Le accepts is replaced by a single space before it is
                        // formatted and stored.
                        bool ValueIsEmpty = rH.Le(text4);
                        if (ValueIsEmpty)
                        {
                            text4 = " ";
                        }

                        // Separators go before every entry except the first, in both the name list
                        // and the value list, so the two lists stay the same length.
                        bool IDIsNotEmpty = !(text.Equals(""));
                        if (IDIsNotEmpty)
                        {
                            text += ",";
                        }
                        text += text3;
                        bool ValueIsNotEmpty = !text2.Equals("");
                        if (ValueIsNotEmpty)
                        {
                            text2 += ",";
                        }
                        // The formatted value, for example a datetime column in
                        // yyyy-MM-dd'T'HH:mm:ssZ form, is the one both written and stored.
                        string text5 = FormatValue(text4, this.GetColumnType(ESTSST));
                        text2 += text5;
                        this.fieldValues.F(text3, text5);
                    }
                }
            }

            // The builder receives the name list, a single '|' and the value list; none of the
            // names or values is escaped.
            XMLHeader.BK(text);
            XMLHeader.BK("|");
            XMLHeader.BK(text2);
        }

        //Collects the parent folder ids given either in the filter or in the field values.
        private bool BuildParentFolderIds(HYF ESST, QTT XMLHeader, Hpd<HYY> SS)
        {
            bool resultCode = false;
            bool ESTIsNotNull = !(ESST == null);
            if (ESTIsNotNull)
            {
                bool ESTIsSSTTypeCL = ESST is Hpl;
                if (ESTIsSSTTypeCL)
                {
                    Hpl cl = (Hpl)ESST;
                    // Both sides are always evaluated before the results are combined, so ids from
                    // the right side are collected even when the left side already produced one.
                    bool leftExp = BuildParentFolderIds(cl.s(), XMLHeader, SS);
                    bool rightExp = BuildParentFolderIds(cl.q(), XMLHeader, SS);
                    resultCode = leftExp || rightExp;
                }
                else
                {
                    bool ESTISSSTTypeCE = ESST is HpJ;
                    if (ESTISSSTTypeCE)
                    {
                        HpJ ce = (HpJ)ESST;
                        HFF Op = ce.h();
                        // Operators that IsSupportedOperator rejects, and comparisons that ez.N
                        // declines, contribute no id and give false.
                        bool skipUnsupportedOps = !this.IsSupportedOperator(Op);
                        if (skipUnsupportedOps)
                        {
                            return false;
                        }
                        GJ VarBEX = new GJ();
                        GJ VarBEX2 = new GJ();
                        bool isExpeligible = ez.N(ce, VarBEX, VarBEX2, this.table, Op, "");
                        if (!isExpeligible)
                        {
                            return false;
                        }
                        string text = VarBEX.Wm();
                        string text2 = VarBEX2.Wm();
                        // Only the operator that i() renders as "=" counts here; any other
                        // comparison on parentfolderid, or any comparison on another column, gives
                        // false.
                        bool isParentFolderEqualTo = text.ToLower().Equals("parentfolderid") && Op == (HFF)1;
                        if (isParentFolderEqualTo)
                        {
                            // The comma depends on what the builder already holds; e() passes a
                            // fresh builder, so the first id has no leading comma.
                            bool hasPreviousIds = !rH.Le(XMLHeader.ToString());
                            if (hasPreviousIds)
                            {
                                XMLHeader.BK(",");
                            }
                            XMLHeader.BK(text2);
                            resultCode = true;
                        }
                        else
                        {
                            resultCode = false;
                        }
                    }
                }
            }
            else
            {
                // Without a filter, the field list is scanned instead; SS must then be non-null.
                using (HpO<HYY> enumerator = SS.M())
                {
                    while (enumerator.MoveNext())
                    {
                        HYY ESTSST = enumerator.Current;
                        bool ESssTisSSTTypeSQLComment = ESTSST is HYp;
                        if (ESssTisSSTTypeSQLComment)
                        {
                            continue;
                        }
                        string text3;
                        try
                        {
                            // Every non-HYp entry is evaluated before its name is checked, so an
                            // entry that cannot be evaluated throws OW even when it is not
                            // parentfolderid.
                            text3 = ESTSST.PQ().PE().F().ToString();
                        }
                        catch (Exception)
                        {
                            throw new OW("BuildExchangeData", "The value can not be evaluated");
                        }
                        bool isParentFolder = ESTSST.c().ToLower().Equals("parentfolderid");
                        if (isParentFolder)
                        {
                            bool hasPreviousIds = !rH.Le(XMLHeader.ToString());
                            if (hasPreviousIds)
                            {
                                XMLHeader.BK(",");
                            }
                            XMLHeader.BK(text3);
                            resultCode = true;
                            // Only the first parentfolderid entry is used; the scan stops there.
                            break;
                        }
                    }
                }
            }
            return resultCode;
        }

        /// <summary>
        /// Writes the Restriction XML for one filter node and returns whether anything was written;
        /// a false result leaves the node out. Along the way it sets IsSingleRowFetch,
        /// UseCalendarView and the calendar values on bQO, and records translated predicates in
        /// filterValues.
        /// </summary>
        private bool BuildRestriction(HYF ESST, QTT XMLHeader, QdM bQO)
        {
            bool resultCode = false;
            bool ESTIsSSTTypeCL = ESST is Hpl;
            if (ESTIsSSTTypeCL)
            {
                Hpl cl = (Hpl)ESST;
                // Each child is written into its own builder, so an untranslatable side can be
                // dropped without leaving half an element in the output.
                QTT sB = new QTT();
                bool leftExp = BuildRestriction(cl.s(), sB, bQO);
                // isSingleRowFetch is shared, and the right child overwrites it, so the value left
                // by each child is captured right after that child runs.
                bool flag2 = this.isSingleRowFetch;
                QTT sB2 = new QTT();
                bool rightExp = BuildRestriction(cl.q(), sB2, bQO);
                bool flag3 = this.isSingleRowFetch;
                bool bothbranchesreturntrue = leftExp && rightExp;
                if (bothbranchesreturntrue)
                {
                    // HGx 1 is wrapped in t:And and HGx 2 in t:Or; for any other value the two
                    // children are written one after the other with no wrapper.
                    switch (cl.G())
                    {
                        case (HGx)1:
                            XMLHeader.BK("<t:And>");
                            break;
                        case (HGx)2:
                            XMLHeader.BK("<t:Or>");
                            //If neither branch is a single row fetch, the OR is not one either.
                            bool inAppropriateSRFForAndOr = !(flag2 || flag3);
                            if (inAppropriateSRFForAndOr)
                            {
                                bQO.gx("IsSingleRowFetch", "false");
                                this.isSingleRowFetch = false;
                            }
                            break;
                    }
                    XMLHeader.BK(sB.ToString());
                    XMLHeader.BK(sB2.ToString());
                    switch (cl.G())
                    {
                        case (HGx)1:
                            XMLHeader.BK("</t:And>");
                            break;
                        case (HGx)2:
                            XMLHeader.BK("</t:Or>");
                            break;
                    }
                    resultCode = true;
                }
                else
                {
                    // When only one side, or neither, was translated, an Or clears single row
                    // fetch. The side that was translated is then written alone and the node
                    // returns true; if neither side was translated, it returns false.
                    bool isBranchesAre = (cl.G() == (HGx)2);

                    if (isBranchesAre)
                    {
                        bQO.gx("IsSingleRowFetch", "false");
                        this.isSingleRowFetch = false;
                    }
                    QTT xMLHeaderQuery = null;
                    bool leftExpreDone = leftExp;
                    if (leftExpreDone)
                    {
                        xMLHeaderQuery = sB;
                    }
                    bool rightExpreDone = rightExp;
                    if (rightExpreDone)
                    {
                        xMLHeaderQuery = sB2;
                    }
                    bool oNeOfTheBranchesIssane = xMLHeaderQuery != null;
                    if (oNeOfTheBranchesIssane)
                    {
                        XMLHeader.BK(xMLHeaderQuery.ToString());
                        resultCode = true;
                    }
                }
            }
            else
            {
                // An Hpc node is unwrapped through r() to its comparison, and the XML written for
                // it is later enclosed in t:Not. Any other non-Hpl node must be an HpJ, or the
                // cast throws.
                bool ESTISSSTTypeCE = ESST is Hpc;
                HpJ ce;
                if (ESTISSSTTypeCE)
                {
                    ce = (HpJ)((Hpc)ESST).r();
                }
                else
                {
                    ce = (HpJ)ESST;
                }
                HFF Op = ce.h();
                bool skipUnsupportedOps = !this.IsSupportedOperator(Op);
                if (skipUnsupportedOps)
                // These are operators for which we don't know corresponding EWS operator equivalent.
                {
                    resultCode = false;
                }
                else
                {
                    //OPTIMIZATION - extract SSExpr details to build EWS query.
                    GJ VarBEX = new GJ();
                    GJ VarBEX2 = new GJ();
                    // A predicate is translated only when ez.N accepts it and the left column's
                    // other:filterable property passes rH.DF with default false.
                    bool isExpeligible = ez.N(ce, VarBEX, VarBEX2, this.table, Op, "");
                    bool isKeyEntryAndIsExp = !(!isExpeligible || !rH.DF(VarBEX.Wl().dE("other:filterable"), false));
                    if (isKeyEntryAndIsExp)
                    {
                        vvU sTr = VarBEX.Wl();
                        string text = sTr.dE("other:supportedoperators");
                        // The column's other:supportedoperators text must contain i(Op); for the
                        // operator i() renders as ">=", the text must include ">=". Because this
                        // is a substring test, a list holding ">=" also satisfies the "=" and ">"
                        // checks. i() returns a non-null symbol for every operator
                        // IsSupportedOperator accepts.
                        bool IsCorrectOperator = !text.Contains(i(Op));
                        if (IsCorrectOperator)
                        {
                            resultCode = false;
                        }
                        else
                        {
                            //Information to build a more precise EWS Query.
                            string text2 = VarBEX.Wm();
                            string text3 = VarBEX2.Wm();
                            // The flag is cleared before GetEwsOperator, which sets it again only
                            // for the LIKE operator, so a LIKE from an earlier predicate does not
                            // carry over.
                            this.isLikeOperator = false;
                            // Operators 7 and 13 pass IsSupportedOperator but have no mapping:
                            // they yield "EXEC MODEL" for metadata statements, which gives false,
                            // and throw OW otherwise.
                            string empOperator = this.GetEwsOperator(Op);
                            bool ExecModelNotSupported = empOperator.Equals("EXEC MODEL");
                            if (ExecModelNotSupported)
                            {
                                resultCode = false;
                            }
                            else
                            {
                                // When VarBEX.r.G() holds, an "=" comparison marks single row
                                // fetch true and any other operator marks it false; the And/Or
                                // handling above reads this through the field.
                                bool ISQueryflag = VarBEX.r.G();
                                if (ISQueryflag)
                                {
                                    switch (Op)
                                    {
                                        case (HFF)1:
                                            bQO.gx("IsSingleRowFetch", "true");
                                            this.isSingleRowFetch = true;
                                            break;
                                        default:
                                            bQO.gx("IsSingleRowFetch", "false");
                                            this.isSingleRowFetch = false;
                                            break;
                                    }

                                }

                                // The column name is lower-cased once here. Every later name test,
                                // the AUl.O check and the key stored in filterValues use this
                                // lower-cased form.
                                text2 = text2.ToLower();
                                bool keywordImpersonation = text2.Equals("impersonationuser");
                                if (keywordImpersonation)
                                {
                                    // A second impersonationuser predicate throws OW. The first
                                    // one is noted and kept out of the restriction by returning
                                    // false.
                                    bool impSetTwice = this.impersonationUserSet;
                                    if (impSetTwice)
                                    {
                                        throw new OW("", "Only one impersonation user can be set.");
                                    }
                                    this.impersonationUserSet = true;
                                    resultCode = false;
                                }
                                else
                                {
                                    //ParentFolderID is in all case a invalid criteria for search operation
                                    bool isParentFolderInQb = text2.Equals("parentfolderid");
                                    // parentfolderid is kept out of the restriction; e() uses it
                                    // as the folder id instead.
                                    if (isParentFolderInQb)
                                    {
                                        resultCode = false;
                                    }
                                    else
                                    {
                                        // Only on a statement whose Y() is "calendar" (compared in
                                        // lower case), and only with the operators i() renders as
                                        // ">=" and "<=", do start and end predicates set the
                                        // calendar values on bQO. These predicates are still
                                        // written to the restriction unless the check below drops
                                        // them.
                                        bool isCalendarView = statement.Y().ToLower().Equals("calendar") && (Op.Equals((HFF)2) || Op.Equals((HFF)4));
                                        if (isCalendarView)
                                        {
                                            bool isCalendarStart = text2.Equals("start");
                                            if (isCalendarStart)
                                            {
                                                this.hasCalendarStart = true;
                                                bQO.gx("UseCalendarView", "true");
                                                bQO.gx("CalendarStartValue", text3);
                                            }
                                            else
                                            {
                                                bool isCalendarEnd = text2.Equals("end");
                                                if (isCalendarEnd)
                                                {
                                                    this.hasCalendarEnd = true;
                                                    bQO.gx("UseCalendarView", "true");
                                                    bQO.gx("CalendarEndValue", text3);
                                                }
                                            }
                                        }
                                        // The predicate that completes the start and end pair
                                        // returns false, and so does each later predicate walked
                                        // in this F(QdM) call. The first bound seen is still
                                        // written. For "start >= a AND end <= b AND subject = x",
                                        // only the start comparison appears.
                                        bool hasCalendarStartEnd = this.hasCalendarStart && this.hasCalendarEnd;
                                        if (hasCalendarStartEnd)
                                        {
                                            resultCode = false;
                                        }
                                        else
                                        {
                                            int k = 0;
                                            //Columns that cannot be translated to an EWS predicate.
                                            int length = AUl.O.Length;
                                            while (k < length)
                                            {
                                                // Each AUl.O entry is lower-cased and compared with
                                                // the lower-cased name; any match ends the predicate
                                                // with false before the column lookup.
                                                bool notValidColumProvided = AUl.O[k].ToLower().Equals(text2);
                                                if (notValidColumProvided)
                                                {
                                                    return false;
                                                }
                                                k++;
                                            }
                                            string text4 = "";
                                            string text5 = "";
                                            string text6 = "";

                                            vvU[] array = this.table.q();
                                            for (int j = 0; j < array.Length; j++)
                                            {
                                                vvU ejv = array[j];
                                                // The first column matching through QBH.h supplies
                                                // the lower-cased type from AUI.q, the fieldURI and
                                                // the field index. Note the key spelling
                                                // "other:fieldIndex" used here.
                                                bool keyIsField = !(ejv.w() == null) && QBH.h(ejv.w(), text2);
                                                if (keyIsField)
                                                {
                                                    text4 = AUI.q(ejv);
                                                    text4 = text4.ToLower();
                                                    text5 = ejv.dE("other:fieldURI");
                                                    text6 = ejv.dE("other:fieldIndex");
                                                    break;
                                                }
                                            }

                                            // Writing needs a fieldURI that rH.Le rejects and a
                                            // type that is neither "" nor "aggregate"; otherwise
                                            // the predicate gives false.
                                            bool isformat = !rH.Le(text5) && !text4.Equals("") && !text4.Equals("aggregate");
                                            if (isformat)
                                            {
                                                bool flag = !rH.Le(text3);
                                                if (flag)
                                                {
                                                    // Datetime and time values are reformatted before
                                                    // enum matching. That reformatted value is what gets
                                                    // written and stored.
                                                    text3 = FormatValue(text3, text4);
                                                }
                                                bool flag2 = !rH.Le(VarBEX.Wl().dE("other:enumValues"));
                                                if (flag2)
                                                {
                                                    // When the column lists enum values, the value is
                                                    // replaced by the matching listed entry, if there is
                                                    // one.
                                                    text3 = this.MatchEnumValue(text3, VarBEX.Wl());
                                                }
                                                bool isopequalInquestion = this.isLikeOperator;
                                                if (isopequalInquestion)
                                                {
                                                    // LIKE becomes a t:Contains element, always with
                                                    // ContainmentComparison "Exact". A value ending in
                                                    // '%' without a leading '%' gives Prefixed. A value
                                                    // with no '%' at either end gives FullString. A
                                                    // leading '%' gives Substring only when QTA.M of the
                                                    // rest still ends in '%'; otherwise it gives false
                                                    // for metadata statements and an OW for all others.
                                                    bool FLAGFORCONTAINS = empOperator.ToUpper().Equals("LIKE");
                                                    if (FLAGFORCONTAINS)
                                                    {
                                                        empOperator = "Contains";

                                                        string text7 = "";
                                                        string text8 = "Exact";
                                                        bool flag3b = text3.StartsWith("%") && QTA.M(text3, 1).EndsWith("%");
                                                        if (flag3b)
                                                        {
                                                            text7 = "Substring";
                                                            text3 = QTA.X(text3, 1, text3.Length - 1);
                                                        }
                                                        else
                                                        {
                                                            bool flag4 = text3.EndsWith("%");
                                                            if (flag4)
                                                            {
                                                                text7 = "Prefixed";
                                                                text3 = QTA.X(text3, 0, text3.Length - 1);
                                                            }
                                                            else
                                                            {
                                                                bool flag5 = text3.StartsWith("%");
                                                                if (flag5)
                                                                {
                                                                    bool isStatementHintsifMetadataActive = this.isMetadataStatement;
                                                                    if (isStatementHintsifMetadataActive)
                                                                    {
                                                                        return false;
                                                                    }
                                                                    throw new OW("Exchange Error", rH.py("Unsupported comparison: {0}", new string[]
                                                                    {
                                                                        text3
                                                                    }));
                                                                }
                                                                else
                                                                {
                                                                    text7 = "FullString";
                                                                }
                                                            }
                                                        }
                                                        // For a negated predicate, t:Not opens before the
                                                        // Contains element and is closed after the shared
                                                        // block further down.
                                                        bool branchesNotConsidered = ESST is Hpc;
                                                        if (branchesNotConsidered)
                                                        {
                                                            XMLHeader.BK("<t:Not>");
                                                        }
                                                        XMLHeader.BK(string.Concat(new string[]
                                                        {
                                                            "<t:",
                                                            empOperator,
                                                            " ContainmentMode=\"",
                                                            text7,
                                                            "\" ContainmentComparison=\"",
                                                            text8,
                                                            "\" >"
                                                        }));
                                                        bool flag6 = rH.Le(text6);
                                                        if (flag6)
                                                        {
                                                            XMLHeader.BK("<t:FieldURI FieldURI=\"" + text5 + "\" />");
                                                        }
                                                        else
                                                        {
                                                            XMLHeader.BK(string.Concat(new string[]
                                                            {
                                                                "<t:IndexedFieldURI FieldURI=\"",
                                                                text5,
                                                                "\" FieldIndex=\"",
                                                                text6,
                                                                "\" />"
                                                            }));
                                                        }
                                                        // In Contains, the t:Constant is written directly
                                                        // inside the element, whereas the comparisons below
                                                        // wrap it in t:FieldURIOrConstant; the value passes
                                                        // through rH.LY in both cases.
                                                        XMLHeader.BK("<t:Constant Value=\"" + rH.LY(text3) + "\" />");
                                                        XMLHeader.BK("</t:" + empOperator + ">");
                                                    }
                                                }
                                                else
                                                {
                                                    bool flag4b = ESST is Hpc;
                                                    if (flag4b)
                                                    {
                                                        XMLHeader.BK("<t:Not>");
                                                    }
                                                    // IN is written through BuildInClause, with the
                                                    // lower-cased column name and the whole value text.
                                                    bool IsInequestiion = empOperator.Equals("IN");
                                                    if (IsInequestiion)
                                                    {
                                                        XMLHeader.BK(this.BuildInClause(text2, text3, text6, text5));
                                                    }
                                                    else
                                                    {
                                                        //These apply specifically for EQUALTO and exchange DATETIME
                                                        bool IsEqualTo = rH.Dm(empOperator, "IsEqualTo") && rH.Dm(text4, "edm.datetime");
                                                        if (IsEqualTo)
                                                        {
                                                            // Exchange has no single comparison for equality on a datetime,
                                                            // so it is queried as: value >= a && value <= a + 1 day.
                                                            XMLHeader.BK("<t:And>");
                                                            // Both bounds use the same field reference: the
                                                            // lower one is the value itself, and the upper one
                                                            // is the value passed through AddOneDay.
                                                            this.AppendComparison(XMLHeader, "IsGreaterThanOrEqualTo", text6, text5, text3);
                                                            this.AppendComparison(XMLHeader, "IsLessThanOrEqualTo", text6, text5, this.AddOneDay(text3));
                                                            XMLHeader.BK("</t:And>");
                                                        }
                                                        else
                                                        {
                                                            // A datetime "<=" comparison writes the bound after
                                                            // passing it through AddOneDay. Strict < and >, and
                                                            // >= on datetimes, are written unchanged.
                                                            bool IsLessThanOrEqualTo = rH.Dm(empOperator, "IsLessThanOrEqualTo") && rH.Dm(text4, "edm.datetime");
                                                            if (IsLessThanOrEqualTo)
                                                            {
                                                                AppendComparison(XMLHeader, empOperator, text6, text5, this.AddOneDay(text3));
                                                            }
                                                            else
                                                            {
                                                                AppendComparison(XMLHeader, empOperator, text6, text5, text3);
                                                            }
                                                        }
                                                    }
                                                }
                                                // This closes the t:Not opened in either the
                                                // Contains path or the comparison path, so both
                                                // paths share one closing point.
                                                bool flag6b = ESST is Hpc;
                                                if (flag6b)
                                                {
                                                    XMLHeader.BK("</t:Not>");
                                                }
                                                resultCode = true;
                                                if (resultCode)
                                                {
                                                    // The stored value is the formatted, enum-matched
                                                    // text3; the AddOneDay result used in the XML is not
                                                    // stored.
                                                    filterValues.F(text2, text3);
                                                }
                                            }
                                            else
                                            {
                                                resultCode = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        resultCode = false;
                    }

                }
            }
            return resultCode;
        }



        /// <summary>
        /// Parses the value with OK.h, calls KK(1) on the result and formats it in the same
        /// yyyy-MM-dd'T'HH:mm:ssZ pattern that FormatValue uses for edm.datetime.
        /// </summary>
        private string AddOneDay(string value)
        {
            OK d = OK.h(value, false, true);
            d.KK(1);
            value = d.Jv("yyyy-MM-dd'T'HH:mm:ssZ");
            string text = value;
            return text;
        }

        /// <summary>
        /// Writes a single comparison element: the opening tag, either a plain FieldURI (when rH.Le
        /// accepts the index) or an IndexedFieldURI, the value wrapped in t:FieldURIOrConstant
        /// after rH.LY, and the closing tag.
        /// </summary>
        private void AppendComparison(QTT XMLHeader, string op, string fieldindex, string fieldURI, string fieldValue)
        {
            XMLHeader.BK("<t:" + op + ">");
            bool flag = rH.Le(fieldindex);
            if (flag)
            {
                XMLHeader.BK("<t:FieldURI FieldURI=\"" + fieldURI + "\" />");
            }
            else
            {
                XMLHeader.BK(string.Concat(new string[]
                {
                    "<t:IndexedFieldURI FieldURI=\"",
                    fieldURI,
                    "\" FieldIndex=\"",
                    fieldindex,
                    "\" />"
                }));
            }
            XMLHeader.BK("<t:FieldURIOrConstant><t:Constant Value=\"" + rH.LY(fieldValue) + "\" /></t:FieldURIOrConstant>");
            XMLHeader.BK("</t:" + op + ">");
        }

        /// <summary>
        /// Splits the column's other:enumValues on "," and returns the first entry that rH.Dm pairs
        /// with the item. If none matches, the item is returned unchanged.
        /// </summary>
        private string MatchEnumValue(string item, vvU fea)
        {
            string[] array = rH.Aq(fea.dE("other:enumValues"), ",");
            string[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                string text = array2[i];
                bool flag = rH.Dm(item, text);
                if (flag)
                {
                    return text;
                }
            }
            return item;
        }

        /// <summary>
        /// Walks a filter tree without writing XML, and records each "=" comparison that ez.N
        /// accepts in filterValues, under its lower-cased name with the raw value. A null node
        /// returns at once. Unlike BuildRestriction, it does not check IsSupportedOperator.
        /// </summary>
        public void c(HYF eST)
        {
            bool eSTIsNotNull = !(eST == null);
            if (!eSTIsNotNull)
            {
                return;
            }
            bool eSTisClType = eST is Hpl;
            if (eSTisClType)
            {
                Hpl cl = (Hpl)eST;
                this.c(cl.s());
                this.c(cl.q());
            }
            else
            {
                // Every node that is not an Hpl is cast straight to HpJ here, with no Hpc
                // unwrapping.
                HpJ ce = (HpJ)eST;
                HFF Op = ce.h();
                GJ sExpr = new GJ();
                GJ sExpr2 = new GJ();
                bool isExpeligible = ez.N(ce, sExpr, sExpr2, this.table, Op, "");
                if (isExpeligible)
                {
                    string text = sExpr.Wm();
                    string text2 = sExpr2.Wm();
                    bool and = Op == (HFF)1;
                    if (and)
                    {
                        this.filterValues.F(text.ToLower(), text2);
                    }
                }
            }
        }

        /// <summary>
        /// Builds nested t:Or elements of t:IsEqualTo, one per value split from the text on "||".
        /// Three values a, b, c give Or(a, Or(b, c)): an Or opens before each value except the
        /// last, and all of them close at the end. One value gives a bare IsEqualTo, and an itemid
        /// column gives "".
        /// </summary>
        private string BuildInClause(string columnName, string columnValues, string fieldindex, string fieldURI)
        {
            string result = "";
            bool flag = !columnName.Equals("itemid");
            if (flag)
            {
                string[] array = rH.Co(columnValues, true, "||");
                for (int i = 0; i < array.Length; i++)
                {
                    // n values open n-1 Or tags, and the loop below closes exactly that many, so
                    // the nesting stays balanced.
                    bool flag2 = i < array.Length - 1;
                    if (flag2)
                    {
                        result += "<t:Or>";
                    }
                    result += "<t:IsEqualTo>";
                    bool flag3 = rH.Le(fieldindex);
                    if (flag3)
                    {
                        result = result + "<t:FieldURI FieldURI=\"" + fieldURI + "\" />";
                    }
                    else
                    {
                        result = result + "<t:IndexedFieldURI FieldURI=\"" + fieldURI + "\" FieldIndex=\"" + fieldindex + "\" />";
                    }
                    result = result + "<t:FieldURIOrConstant><t:Constant Value=\"" + rH.LY(array[i]) + "\" /></t:FieldURIOrConstant>";
                    result += "</t:IsEqualTo>";
                }
                for (int i = 0; i < array.Length - 1; i++)
                {
                    result += "</t:Or>";
                }
            }
            return result;
        }

        //Get column type for a given staementpath( path = Tablename.ColumnName)
        private string GetColumnType(HYY ss)
        {
            string text = "";
            vvU sTr = ez.sj(ss.c(), this.table);
            text = sTr.dE("other:DataSourceDataType");
            bool flag = rH.Le(text);
            if (flag)
            {
                text = AUI.q(sTr);
            }
            text = text.ToLower();
            return text;
        }

        //Format values as per exchange datetime formats.
        private static string FormatValue(string value, string type)
        {
            bool flag = type.Equals("edm.datetime");
            if (flag)
            {
                value = OK.h(value, false, true).Jv("yyyy-MM-dd'T'HH:mm:ssZ");
            }
            else
            {
                bool flag2 = type.Equals("edm.time");
                if (flag2)
                {
                    value = OK.h(value, false, true).Jv("");
                }
            }
            return value;
        }

        /// <summary>
        /// Accepts ten operators: those i() renders as =, &gt;=, &gt;, &lt;=, &lt;, !=, IS NOT,
        /// LIKE, IN and NOT IN. Operators 8, 9, 10 and 14, and any unlisted value, are rejected.
        /// </summary>
        private bool IsSupportedOperator(HFF op)
        {
            bool flag = op == (HFF)1 || op == (HFF)6 || op == (HFF)5 || op == (HFF)4 || op == (HFF)3 || op == (HFF)2 || op == (HFF)7 || op == (HFF)11 || op == (HFF)12 || op == (HFF)13;
            bool result;
            if (flag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Maps an operator to an EWS comparison name, "IN" or "LIKE". It has a side effect: for
        /// LIKE it sets isLikeOperator, which BuildRestriction reads next. Operators without a
        /// mapping give "EXEC MODEL" for metadata statements and throw OW, with the operator value
        /// in the message, otherwise.
        /// </summary>
        private string GetEwsOperator(HFF op)
        {
            bool flag = op == (HFF)1;
            string result;
            if (flag)
            {
                result = "IsEqualTo";
            }
            else
            {
                bool flag2 = op == (HFF)6;
                if (flag2)
                {
                    result = "IsNotEqualTo";
                }
                else
                {
                    bool flag3 = op == (HFF)5;
                    if (flag3)
                    {
                        result = "IsLessThan";
                    }
                    else
                    {
                        bool flag4 = op == (HFF)4;
                        if (flag4)
                        {
                            result = "IsLessThanOrEqualTo";
                        }
                        else
                        {
                            bool flag5 = op == (HFF)3;
                            if (flag5)
                            {
                                result = "IsGreaterThan";
                            }
                            else
                            {
                                bool flag6 = op == (HFF)2;
                                if (flag6)
                                {
                                    result = "IsGreaterThanOrEqualTo";
                                }
                                else
                                {
                                    bool flag7 = op == (HFF)12;
                                    if (flag7)
                                    {
                                        result = "IN";
                                    }
                                    else
                                    {
                                        bool flag8 = op == (HFF)11;
                                        if (flag8)
                                        {
                                            this.isLikeOperator = true;
                                            result = "LIKE";
                                        }
                                        else
                                        {
                                            bool flag9 = this.isMetadataStatement;
                                            if (flag9)
                                            {
                                                result = "EXEC MODEL";
                                            }
                                            else
                                            {
                                                throw new OW("ExchangeQueryItem", "Unsupported operator in filter criteria: [" + op.ToString() + "]");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the SQL symbol for an operator, or null for values outside 1 to 14.
        /// BuildRestriction looks for this symbol inside each column's supportedoperators text.
        /// </summary>
        public static string i(HFF enum1)
        {
            bool num = (HFF)1 == enum1;
            string result;
            if (num)
            {
                result = "=";
            }
            else
            {
                bool num2 = (HFF)2 == enum1;
                if (num2)
                {
                    result = ">=";
                }
                else
                {
                    bool num3 = (HFF)3 == enum1;
                    if (num3)
                    {
                        result = ">";
                    }
                    else
                    {
                        bool num4 = (HFF)4 == enum1;
                        if (num4)
                        {
                            result = "<=";
                        }
                        else
                        {
                            bool num5 = (HFF)5 == enum1;
                            if (num5)
                            {
                                result = "<";
                            }
                            else
                            {
                                bool num6 = (HFF)6 == enum1;
                                if (num6)
                                {
                                    result = "!=";
                                }
                                else
                                {
                                    bool numLike = (HFF)11 == enum1;
                                    if (numLike)
                                    {
                                        result = "LIKE";
                                    }
                                    else
                                    {
                                        bool num7 = (HFF)7 == enum1;
                                        if (num7)
                                        {
                                            result = "IS NOT";
                                        }
                                        else
                                        {
                                            bool num8 = (HFF)8 == enum1;
                                            if (num8)
                                            {
                                                result = "IS";
                                            }
                                            else
                                            {
                                                bool num9 = (HFF)9 == enum1;
                                                if (num9)
                                                {
                                                    result = "FALSE";
                                                }
                                                else
                                                {
                                                    bool num10 = (HFF)10 == enum1;
                                                    if (num10)
                                                    {
                                                        result = "TRUE";
                                                    }
                                                    else
                                                    {
                                                        bool num11 = (HFF)12 == enum1;
                                                        if (num11)
                                                        {
                                                            result = "IN";
                                                        }
                                                        else
                                                        {
                                                            bool num12 = (HFF)13 == enum1;
                                                            if (num12)
                                                            {
                                                                result = "NOT IN";
                                                            }
                                                            else
                                                            {
                                                                bool num13 = (HFF)14 == enum1;
                                                                if (num13)
                                                                {
                                                                    result = "CONTAINS";
                                                                }
                                                                else
                                                                {
                                                                    result = null;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns filterValues, which reflects only the BuildRestriction and c() calls made so far
        /// on this instance.
        /// </summary>
        public QOF D()
        {
            QOF val = this.filterValues;
            return val;
        }

        /// <summary>
        /// Returns fieldValues, which holds entries only after s() or n() has run i().
        /// </summary>
        public QOF o()
        {
            QOF val = this.fieldValues;
            return val;
        }
    }
}
