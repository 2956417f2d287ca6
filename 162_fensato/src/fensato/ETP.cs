/*
 * Decides, node by node, whether a query can be handled by the data source as written. Each
 * rejection calls L(OWS.FALSE) and T with the offending node, then returns false. EM stores the
 * table reference that EO falls back on. EO fills _remainingColumns once and removes columns from
 * it as they are compared. V then reports whether any column was flagged or left over. Metadata
 * errors are collected in _errors rather than thrown.
 */
using System;
using System.Collections.Generic;
namespace fensato
{
    internal class ETP : global::fensato.VEg
    {
        /// <summary>
        /// Rejects every node passed to it.
        /// </summary>
        protected internal override bool EA(global::fensato.VTM t)
        {
            L(global::fensato.OWS.FALSE);
            T(t);
            bool bReturn = false;
            return bReturn;
        }
        /// <summary>
        /// Accepts only when bqp supplies a projected column and the table column whose name equals
        /// t.w() under PP.xT has a Bv(EUN.i) entry. A failure in WM leaves the column list empty,
        /// which leads to rejection.
        /// </summary>
        protected internal override bool EE(global::fensato.VCM t)
        {
            global::fensato.VdW projectedColumn = null;
            if (bqp != null && bqp.g() != null)
            {
                global::fensato.VTh lhs = bqp.g().I();
                if (lhs != null)
                {
                    projectedColumn = lhs.dq();
                }
            }
            string compareColumnName = t.w();
            bool bReturn = false;
            if ((projectedColumn != null) && (compareColumnName != null))
            {
                global::fensato.IO io = EW();
                global::fensato.Vzb[] columns = new global::fensato.Vzb[0];
                try
                {
                    columns = bqo.WM(null, null, this._tableRef.U());
                }
                catch (global::System.Exception x)
                {
                }
                foreach (global::fensato.Vzb col in columns)
                {
                    if (!global::fensato.PP.xT(col.K(), compareColumnName))
                    {
                        continue;
                    }
                    if (col.Bv(global::fensato.EUN.i) != null)
                    {
                        bReturn = true;
                    }
                    break;
                }
            }
            if (!bReturn)
            {
                L(global::fensato.OWS.FALSE);
                T(t);
            }
            return bReturn;
        }
        protected internal override bool EO(global::fensato.VTM t)
        {
            global::fensato.IO io = EW();
            if (t is global::fensato.VdE)
            {
                global::fensato.VdE ff = (global::fensato.VdE)t;
                string functionName = ff.I();
                bool bSupportedFunction = true;
                // bSupportedFunction ends false when the function name matches an entry of
                // _supported_functions, so a listed name skips the first rejection below.
                foreach (string sfn in _supported_functions)
                {
                    if (global::fensato.PP.xc(sfn, functionName))
                    {
                        bSupportedFunction = false;
                        break;
                    }
                }
                // Rejects a Vdd on the left unless its name is listed, a VML on either side, and
                // SUBQUERY_COMP_ALL comparisons.
                if ((ff.b() is global::fensato.Vdd) && bSupportedFunction)
                {
                    L(global::fensato.OWS.FALSE);
                    T(t);
                    return false;
                }
                else if (ff.D() is global::fensato.VML ||
                 ff.b() is global::fensato.VML)
                {
                    L(global::fensato.OWS.FALSE);
                    T(t);
                    return false;
                }
                else if (ff.j() == global::fensato.VIL.SUBQUERY_COMP_ALL)
                {
                    L(global::fensato.OWS.FALSE);
                    T(t);
                    return false;
                }
                // From here ff.b() is cast to VTf, so a left side of any other type throws
                // InvalidCastException.
                global::fensato.VTf compareColumn = (global::fensato.VTf)ff.b();
                // The column's own table reference takes precedence over the one EM stored.
                global::fensato.VMP baseTableRef = (compareColumn.Hu() != null) ? compareColumn.Hu() : _tableRef;
                global::fensato.AV cr = new global::fensato.AV();
                if (baseTableRef == null)
                {
                    // without a table reference this is a simple constant comparison - eg WHERE 1 <> 2...
                    return true;
                }
                global::fensato.Vzb[] columns = new global::fensato.Vzb[0];
                try
                {
                    // A reference with Q() is looked up through fS.b by Q() and h(); otherwise
                    // fS.w is used with U().
                    if (baseTableRef.Q() != null)
                    {
                        columns = global::fensato.fS.b(io, null, baseTableRef.Q(), baseTableRef.h());
                    }
                    else
                    {
                        columns = global::fensato.fS.w(io, baseTableRef.U());
                    }
                    cr.r(columns);
                }
                catch (global::System.Exception x)
                {
                    _errors.Add(x);
                }
                // Filled only once, on the first comparison that reaches this point, with the
                // columns where Jm() is true and Bv(EUN.i) is null.
                if (_remainingColumns == null)
                {
                    _remainingColumns = new global::fensato.VJI<global::fensato.Vzb>();
                    foreach (global::fensato.Vzb v in columns)
                    {
                        if ((v.Jm() == true) && (v.Bv(global::fensato.EUN.i) == null))
                        {
                            _remainingColumns.Add(v);
                        }
                    }
                }
                global::fensato.Vzb mColumnInfo = null;
                try
                {
                    // Looks the column up by ff.I(). An rr failure is recorded and treated as not
                    // found, which means the comparison is accepted.
                    mColumnInfo = cr.I(functionName);
                }
                catch (global::fensato.rr te)
                {
                    _errors.Add(te);
                }
                if (null == mColumnInfo)
                {
                    return true;
                }
                else if (ff.j() == global::fensato.VIL.CALCULATED)
                {
                    L(global::fensato.OWS.FALSE);
                    T(t);
                    return false;
                }
                else if (mColumnInfo.Bv(global::fensato.EUN.S) != null)
                {
                    this._flaggedColumns.Add((global::fensato.VTf)ff.b());
                    return true;
                }
                else
                {
                    // For a Jm() column the entry is removed from the remaining list. The
                    // comparison passes only for COUNT or COMPLEX_EXP.
                    if (mColumnInfo.Jm())
                    {
                        if (mColumnInfo.Bv(global::fensato.EUN.i) == null)
                        {
                            _remainingColumns.Remove(mColumnInfo);
                        }
                        // Normal non-COUNT column - must be supported as GROUPBY column.
                        if ((global::fensato.VIL.COUNT != ff.j()) && (global::fensato.VIL.COMPLEX_EXP != ff.j()))
                        {
                            // The projected column must be in the list of GROUPBY columns.
                            L(global::fensato.OWS.FALSE);
                            T(t);
                            return false;
                        }
                    }
                    else
                    {
                        /*
                         * Relax unsupported NON-nullable column constraint.
                         */
                        bool bNullableColumn = false;
                        // Other columns are always flagged. They pass only when property EUy.X
                        // reads true; a null EW() or a failed read keeps the value false.
                        try
                        {
                            if (EW() != null)
                            {
                                bNullableColumn = global::fensato.PP.xy(EW().JJ(global::fensato.EUy.X), false);
                            }
                        }
                        catch (global::System.Exception e)
                        {
                        }
                        this._flaggedColumns.Add((global::fensato.VTf)ff.b());
                        if (!bNullableColumn)
                        {
                            L(global::fensato.OWS.FALSE);
                            T(t);
                            return false;
                        }
                    }
                    return true;
                }
            }
            else if (t is global::fensato.VdV)
            {
                global::fensato.VdV uqr = (global::fensato.VdV)t;
                // Set operations other than INTERSECT are rejected. INTERSECT goes on to base.EO.
                if (global::fensato.VCy.INTERSECT != uqr.V())
                {
                    L(global::fensato.OWS.FALSE);
                    T(t);
                    return false;
                }
            }
            return base.EO(t);
        }
        protected internal override bool EM(global::fensato.VMP fq)
        {
            _tableRef = fq;
            // For a Relational source, a table whose EIA entry is not BASE is refused without
            // calling the base. The lookup uses the database property when fq has no Q().
            if (!(bqo == null) && global::fensato.PP.xc("Relational", bqo.JJ(global::fensato.EUy.I)))
            {
                global::fensato.EIA ed = global::fensato.EIA.r(bqo,
                (fq.Q() != null)
                ? fq.Q() : bqo.JJ("database"), fq.h());
                if (ed.L() != global::fensato.EIz.BASE)
                {
                    return false;
                }
            }
            return base.EM(fq);
        }
        /// <summary>
        /// For a function column: an aggregate per VMC.AI passes only when EUy.J (default true)
        /// allows the rewrite and h recognises the name. A single argument that is a DISTINCT
        /// function is rejected. Other functions pass.
        /// </summary>
        protected internal override bool Ek(global::fensato.VTf renamedColumn)
        {
            if (renamedColumn is global::fensato.Vdd)
            {
                global::fensato.Vdd qf = (global::fensato.Vdd)renamedColumn;
                bool bRewriteDistinctFunctionAsGroupByFunction = true;
                try
                {
                    if (bqo != null)
                    {
                        bRewriteDistinctFunctionAsGroupByFunction = global::fensato.PP.xy(bqo.JJ(global::fensato.EUy.J), true);
                    }
                }
                catch (global::fensato.rr te)
                {
                }
                if (global::fensato.VMC.AI(((global::fensato.VTf)qf).S()))
                {
                    if (!(bRewriteDistinctFunctionAsGroupByFunction && this.h(((global::fensato.VTf)qf).S())))
                    {
                        L(global::fensato.OWS.FALSE);
                        T(renamedColumn);
                        return false;
                    }
                }
                if (qf.w().I() == 1)
                {
                    global::fensato.VTM funcArg0 = qf.w().j(0);
                    if (funcArg0 is global::fensato.Vdd)
                    {
                        global::fensato.Vdd func = (global::fensato.Vdd)funcArg0;
                        if (global::fensato.PP.xc("DISTINCT", ((global::fensato.VTf)func).S()))
                        {
                            L(global::fensato.OWS.FALSE);
                            T(renamedColumn);
                            return false;
                        }
                    }
                }
                return true;
            }
            return base.Ek(renamedColumn);
        }
        protected internal override global::fensato.VEN EJ(global::fensato.VMV tr)
        {
            global::fensato.VEN retVal = base.EJ(tr);
            return retVal;
        }
        protected internal bool V()
        {
            // True if any column was flagged, or if the remaining list exists and still holds
            // columns.
            return _flaggedColumns.dH() > 0 || (_remainingColumns != null && _remainingColumns.dH() > 0);
        }
        /// <summary>
        /// Receives the function's name from Ek. Returns true when EEK.S matches it against any of
        /// the five aggregate names; null gives false.
        /// </summary>
        private bool h(string tableName)
        {
            bool foundMatch = false;
            string[] all = new string[] { "AVG", "SUM", "MIN", "MAX", "COUNT" };
            if (tableName != null)
            {
                foreach (string a in all)
                {
                    if (global::fensato.EEK.S(a, tableName))
                    {
                        foundMatch = true;
                        break;
                    }
                }
            }
            return foundMatch;
        }
        /// <summary>
        /// Names listed here escape the Vdd rejection in EO.
        /// </summary>
        static string[] _supported_functions = new string[] { "TOKEN" };
        private global::fensato.VJI<global::fensato.VTf> _flaggedColumns = new global::fensato.VJI<global::fensato.VTf>();
        private global::fensato.VJI<global::System.Exception> _errors = new global::fensato.VJI<global::System.Exception>();
        private global::fensato.VJI<global::fensato.Vzb> _remainingColumns;
        private global::fensato.VMP _tableRef;
    }
}
