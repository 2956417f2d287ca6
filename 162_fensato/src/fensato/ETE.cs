/*
 * Rewrites a parsed query tree before it goes back out as SQL, so that literal values match the
 * stored type of the column they are compared with or assigned to. The constructor reads three
 * connection properties through _io. The Np overrides then look each column up by name in the list
 * _io.WM returns for the namespace and class from azn.dG(). The first Is... or HasSpecialAttribute
 * test that matches picks a To... helper, which either changes the literal in place or builds a
 * new column to replace the old one. UNION queries make Np return null, constant columns become a
 * uuid call or an exception, and column table references are dropped.
 */
using System;
namespace fensato
{
    internal sealed class ETE : global::fensato.SL
    {
        private readonly global::fensato.IO _io;
        private readonly global::fensato.ETM _mappings;
        /// <summary>
        /// Read from property EUy.A with default true. When true, a literal assigned to a JSON-type
        /// column is wrapped in fromJson instead of being turned into a CHAR literal.
        /// </summary>
        private bool _isTransposed;
        /// <summary>
        /// True when EUy.T is true or EUy.dfs is false. Constant Vdh columns are rewritten only
        /// when this holds; otherwise the column Np throws.
        /// </summary>
        private bool _supportEnhancedSqlFlagTrueSupportPassthroughFlagFalse;

        public ETE(global::fensato.IO io, global::fensato.ETM _mappings)
        {
            _io = io;
            this._mappings = _mappings;
            // If reading or parsing the property fails, the flag falls back to true, which is the
            // same value as the default passed to PP.xy.
            try
            {
                _isTransposed = global::fensato.PP.xy(_io.JJ(global::fensato.EUy.A), true);
            }
            catch (global::System.Exception e)
            {
                _isTransposed = true;
            }
            // Example: T=false and dfs=true gives false. Every other combination, and any
            // exception, gives true.
            try
            {
                bool supportEnhancedSql = global::fensato.PP.xy(_io.JJ(global::fensato.EUy.T), true);
                bool queryPassthrough = global::fensato.PP.xy(_io.JJ(global::fensato.EUy.dfs), false);
                _supportEnhancedSqlFlagTrueSupportPassthroughFlagFalse = (supportEnhancedSql || (!queryPassthrough));
            }
            catch (global::System.Exception e)
            {
                _supportEnhancedSqlFlagTrueSupportPassthroughFlagFalse = true;
            }
        }
        /// <summary>
        /// Handles VdE comparisons whose left side b() is a column. The right side D() is either
        /// one literal or a VdT list, and each literal in it is converted to suit the column. After
        /// a conversion the node itself is returned, which skips base.Np.
        /// </summary>
        protected override global::fensato.VdW Np(global::fensato.VdW node)
        {
            if ((node is global::fensato.VdE))
            {
                global::fensato.VdE fn = (global::fensato.VdE)node;
                if ((fn.b() is global::fensato.VTf))
                {
                    // The tests run in a fixed order: char, then string, then special attribute.
                    // Only the first match applies, so a column that would pass several tests gets
                    // only the char conversion.
                    if (IsCharColumn(azn.dG().Q(), azn.dG().h(), (global::fensato.VTf)fn.b()))
                    {
                        if ((fn.D() is global::fensato.VMX))
                        {
                            ToCharLiteral((global::fensato.VMX)fn.D());
                            return node;
                        }
                        else if ((fn.D() is global::fensato.VdT))
                        {
                            // Only the literal items of the list are converted; other items stay
                            // as they are.
                            foreach (global::fensato.VTM p in ((global::fensato.VdT)fn.D()).w())
                            {
                                if ((p is global::fensato.VMX))
                                {
                                    ToCharLiteral((global::fensato.VMX)p);
                                }
                            }
                            return node;
                        }
                    }
                    else if (IsStringColumn(azn.dG().Q(), azn.dG().h(), (global::fensato.VTf)fn.b()))
                    {
                        if ((fn.D() is global::fensato.VMX))
                        {
                            ToStringLiteral((global::fensato.VMX)fn.D());
                            return node;
                        }
                        else if ((fn.D() is global::fensato.VdT))
                        {
                            foreach (global::fensato.VTM p in ((global::fensato.VdT)fn.D()).w())
                            {
                                if ((p is global::fensato.VMX))
                                {
                                    ToStringLiteral((global::fensato.VMX)p);
                                }
                            }
                            return node;
                        }
                    }
                    else if (HasSpecialAttribute(azn.dG().Q(), azn.dG().h(), (global::fensato.VTf)fn.b()))
                    {
                        if ((fn.D() is global::fensato.VMX))
                        {
                            ToCharValue((global::fensato.VMX)fn.D());
                            return node;
                        }
                        else if ((fn.D() is global::fensato.VdT))
                        {
                            foreach (global::fensato.VTM p in ((global::fensato.VdT)fn.D()).w())
                            {
                                if ((p is global::fensato.VMX))
                                {
                                    ToCharValue((global::fensato.VMX)p);
                                }
                            }
                            return node;
                        }
                    }
                }
            }
            else if ((node is global::fensato.VdV))
            {
                global::fensato.VdV unionTableQuery = (global::fensato.VdV)node;
                // Only UNION returns null here. Other set operations and every other node type
                // fall through to base.Np.
                if (unionTableQuery.V() == global::fensato.VCy.UNION)
                {
                    return null;
                }
            }
            return base.Np(node);
        }
        /// <summary>
        /// For a VdM that carries a value Ht(), converts the value using the first matching test in
        /// this order: char, JSON, uuid, collection, special attribute, date, time. It then drops
        /// the table reference and applies the name mapping. Vdh columns are replaced or rejected,
        /// Vdd columns go to base.Np, and any other column is returned unchanged.
        /// </summary>
        protected override global::fensato.VTf Np(global::fensato.VTf col)
        {
            if (col is global::fensato.VdM)
            {
                if (col.Ht() != null)
                {
                    if (IsCharColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            ToCharLiteral((global::fensato.VMX)col.Ht());
                        }
                    }
                    else if (IsJsonColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            // With _isTransposed set, the whole column is replaced by one whose
                            // value is fromJson(literal). Otherwise the literal is made CHAR in
                            // place.
                            if (_isTransposed)
                            {
                                col = WrapInFromJson(col);
                            }
                            else
                            {
                                ToCharLiteral((global::fensato.VMX)col.Ht());
                            }
                        }
                    }
                    else if (IsUuidColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            // The literal is discarded. The column is rebuilt with a value made by
                            // VNL.P from a VMJ token holding e().r(""), paired with an empty VMQ.
                            string aliasValue = col.e().r("");
                            global::fensato.VMJ tableAliasToken = new global::fensato.VMJ(aliasValue);
                            global::fensato.VTM derivedColumnValue = global::fensato.VNL.P(tableAliasToken, new global::fensato.VMQ((global::fensato.TW)null));
                            col = new global::fensato.VdM(col.S(), derivedColumnValue);
                            // This branch returns at once, so the schema removal and name mapping
                            // below do not run for uuid columns.
                            return col;
                        }
                    }
                    else if (IsCollectionColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            global::fensato.VMX val = (global::fensato.VMX)col.Ht();
                            // A literal that is already CHAR is left as it is.
                            if (val.dz().U() != global::fensato.VMA.CHAR)
                            {
                                ToCharLiteral(val);
                            }
                        }
                    }
                    else if (HasSpecialAttribute(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            global::fensato.VMX val = (global::fensato.VMX)col.Ht();
                            if (val.dz().U() != global::fensato.VMA.CHAR)
                            {
                                ToCharValue(val);
                            }
                        }
                    }
                    else if (IsDateColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            global::fensato.VMX val = (global::fensato.VMX)col.Ht();
                            global::fensato.VMN res = val.dz();
                            // Only literals whose value object is an rP are rewritten; other
                            // literals on a date column are untouched.
                            if (res.V() is global::fensato.rP)
                            {
                                ToDateString(val);
                            }
                        }
                    }
                    else if (IsTimeColumn(azn.dG().Q(), azn.dG().h(), col))
                    {
                        if (col.Ht() is global::fensato.VMX)
                        {
                            global::fensato.VMX val = (global::fensato.VMX)col.Ht();
                            global::fensato.VMN res = val.dz();
                            if (res.V() is global::fensato.rP)
                            {
                                ToTimeString(val);
                            }
                        }
                    }
                }
                if (col.Hu() != null)
                {
                    // schema
                    global::fensato.VdM tb = (global::fensato.VdM)col;
                    // Rebuilding keeps only S() and, when Hk() is true, U(). The Hu() reference
                    // the original carried is therefore left out.
                    col = tb.Hk() ? new global::fensato.VdM(tb.S(), tb.U()) :
                    new global::fensato.VdM(tb.S());
                }
                // if the Table has been renamed then replace the renamed schem with the one from mappings.
                if (this._mappings != null && this._mappings.e().U(col.S()))
                {
                    // The first entry _mappings.D returns for the name becomes the new name; if
                    // the array is empty the name is unchanged. Example: a name "a" that maps to
                    // ["b","c"] becomes "b".
                    string realName = col.S();
                    object[] cols = this._mappings.D(realName);
                    string joinColname = realName;
                    if (cols.Length > 0)
                    {
                        joinColname = cols[0].ToString();
                    }
                    col = (col.Hk() ? new global::fensato.VdM(joinColname, col.U()) : new global::fensato.VdM(joinColname));
                }
            }
            else if (col is global::fensato.VCT)
            {
            }
            else if (col is global::fensato.Vdh)
            {
                if (_supportEnhancedSqlFlagTrueSupportPassthroughFlagFalse)
                {
                    // The constant column becomes a call to a function named uuid with no
                    // arguments, keeping the column's U().
                    return new global::fensato.Vdd("uuid", col.U(), new global::fensato.VTI<global::fensato.VTM>());
                }
                else
                {
                    throw new System.Exception("Constant columns are only supported when SupportEnahncedSql=true or QueryPassthrough=false");
                }
            }
            else if (col is global::fensato.Vdd)
            {
                return base.Np(col);
            }
            return col;
        }
        protected override global::fensato.VMP Np(global::fensato.VMP tr)
        {
            global::fensato.VMP retTr = null;
            if (tr != null)
            {
                // Copies the reference with its first argument set to null and Q() and h() kept. A
                // null input gives a null result.
                retTr = new global::fensato.VMP((string)null, tr.Q(), tr.h());
            }
            return retTr;
        }
        /// <summary>
        /// Finds the first column whose K() equals the target's S() under PP.xc. The result is true
        /// only if that column's P() equals EIJ.w(12) or EIJ.w(15). The loop stops at the first
        /// name match, so later duplicates are never checked, and no match gives false. An
        /// exception from _io.WM is not caught here.
        /// </summary>
        private bool IsCharColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = _io.WM(null, sNamespace, sClass);
            string mString = global::fensato.EIJ.w(12);
            string bString = global::fensato.EIJ.w(15);
            foreach (global::fensato.Vzb col in columns)
            {
                if (global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    // NOTE: this is important because as far as pushing down Literal values may be sent with ' apostrophes which is not valid on the RHS of a 'SET' clause.
                    if ((global::fensato.PP.xc(mString, col.P()) || (global::fensato.PP.xc(bString, col.P()))))
                    {
                        bReturn = true;
                    }
                    break;
                }
            }
            return bReturn;
        }
        /// <summary>
        /// Uses the same name lookup, but tests the type code I(), which must be 6. A failure in
        /// _io.WM is swallowed, leaving an empty array, so the result is false.
        /// </summary>
        private bool IsStringColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = new global::fensato.Vzb[0];
            try
            {
                columns = _io.WM(null, sNamespace, sClass);
            }
            catch (global::System.Exception e)
            {
            }
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                if (col.I() == 6)
                {
                    bReturn = true;
                }
                break;
            }
            return bReturn;
        }
        private bool IsCollectionColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool isOkay = false;
            string mapString = global::fensato.EIJ.w(14);
            global::fensato.Vzb[] columns = _io.WM(null, sNamespace, sClass);
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                // True when the matched column's code is one of 12, 11, 7, 8, 15, 2 or 10, or when
                // its P() equals EIJ.w(14).
                if ((col.I() == 12 || col.I() == 11 || col.I() == 7 || col.I() == 8 || col.I() == 15 || col.I() == 2 || col.I() == 10) || (global::fensato.PP.xc(mapString, col.P())))
                {
                    isOkay = true;
                }
                break;
            }
            return isOkay;
        }
        /// <summary>
        /// True only when the matched column's code I() is 5. A failure in _io.WM gives false.
        /// </summary>
        private bool IsDateColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = new global::fensato.Vzb[0];
            try
            {
                columns = _io.WM(null, sNamespace, sClass);
            }
            catch (global::System.Exception e)
            {
            }
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                if (col.I() == 5)
                {
                    bReturn = true;
                }
                break;
            }
            return bReturn;
        }
        /// <summary>
        /// True only when the matched column's code I() is 17. A failure in _io.WM gives false.
        /// </summary>
        private bool IsTimeColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = new global::fensato.Vzb[0];
            try
            {
                columns = _io.WM(null, sNamespace, sClass);
            }
            catch (global::System.Exception e)
            {
            }
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                if (col.I() == 17)
                {
                    bReturn = true;
                }
                break;
            }
            return bReturn;
        }
        /// <summary>
        /// True when the matched column's P() equals EIJ.w(5).
        /// </summary>
        private bool IsUuidColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = _io.WM(null, sNamespace, sClass);
            string uuidString = global::fensato.EIJ.w(5);
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                if (global::fensato.PP.xc(uuidString, col.P()))
                {
                    bReturn = true;
                }
                break;
            }
            return bReturn;
        }
        /// <summary>
        /// True when the matched column's P() equals any one of the five EIJ.w strings read below.
        /// The first column whose name matches decides the result.
        /// </summary>
        private bool IsJsonColumn(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = _io.WM(null, sNamespace, sClass);
            string mString = global::fensato.EIJ.w(32);
            string bString = global::fensato.EIJ.w(34);
            string csString = global::fensato.EIJ.w(33);
            string csvString = global::fensato.EIJ.w(49);
            string ntString = global::fensato.EIJ.w(48);
            foreach (global::fensato.Vzb col in columns)
            {
                if (global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    if ((global::fensato.PP.xc(mString, col.P()) ||
                        global::fensato.PP.xc(csvString, col.P()) ||
                        global::fensato.PP.xc(csString, col.P()) ||
                        global::fensato.PP.xc(bString, col.P()) ||
                        global::fensato.PP.xc(ntString, col.P())))
                    {
                        bReturn = true;
                    }
                    break;
                }
            }
            return bReturn;
        }
        /// <summary>
        /// True when the matched column has a non-null Bv(EUN.S) entry, whatever its type.
        /// </summary>
        private bool HasSpecialAttribute(string sNamespace, string sClass, global::fensato.VTf constantCol)
        {
            bool bReturn = false;
            global::fensato.Vzb[] columns = _io.WM(null, sNamespace, sClass);
            foreach (global::fensato.Vzb col in columns)
            {
                if (!global::fensato.PP.xc(col.K(), constantCol.S()))
                {
                    continue;
                }
                if (col.Bv(global::fensato.EUN.S) != null)
                {
                    bReturn = true;
                }
                break;
            }
            return bReturn;
        }
        /// <summary>
        /// Unless the value is already STRING, replaces it with a STRING holding res.r(null). The
        /// change is made on val itself, so the tree that holds val sees it.
        /// </summary>
        private static void ToStringLiteral(global::fensato.VMX val)
        {
            global::fensato.VMN res = val.dz();
            if (res.U() != global::fensato.VMA.STRING)
            {
                global::fensato.VMN resa = new global::fensato.VMN(global::fensato.VMA.STRING, res.r(null));
                val.U(resa);
            }
        }
        /// <summary>
        /// Any non-NULL literal becomes CHAR, including one that is already CHAR. NULL literals
        /// keep their NULL type.
        /// </summary>
        private static void ToCharLiteral(global::fensato.VMX val)
        {
            global::fensato.VMN res = val.dz();
            if (res.U() != global::fensato.VMA.NULL)
            {
                global::fensato.VMN resa = new global::fensato.VMN(global::fensato.VMA.CHAR, res.r(""));
                val.U(resa);
            }
        }
        /// <summary>
        /// Expects Ht() to be a VMX, which callers check first. A NULL literal leaves the column
        /// unchanged; any other value gives a new VdM whose value is fromJson(literal).
        /// </summary>
        private static global::fensato.VTf WrapInFromJson(global::fensato.VTf constantCol)
        {
            global::fensato.VMX colVal = (global::fensato.VMX)constantCol.Ht();
            global::fensato.VMN colRes = colVal.dz();
            if (colRes.U() != global::fensato.VMA.NULL)
            {
                global::fensato.VTI<global::fensato.VTM> ov = new global::fensato.VTI<global::fensato.VTM>();
                ov.Add(colVal);
                global::fensato.Vdd newColVal = new global::fensato.Vdd("fromJson", ov);
                constantCol = new global::fensato.VdM(constantCol.S(), (global::fensato.VTM)newColVal);
            }
            return constantCol;
        }
        /// <summary>
        /// Performs the same conversion as ToCharLiteral.
        /// </summary>
        private static void ToCharValue(global::fensato.VMX val)
        {
            global::fensato.VMN res = val.dz();
            if (res.U() != global::fensato.VMA.NULL)
            {
                global::fensato.VMN resa = new global::fensato.VMN(global::fensato.VMA.CHAR, res.r(""));
                val.U(resa);
            }
        }
        private static void ToDateString(global::fensato.VMX val)
        {
            global::fensato.VMN res = val.dz();
            global::fensato.rP value = (global::fensato.rP)res.V();
            // Joins o(), Z() and GX() with dashes, using each part's string form. Example: parts
            // 12, 3 and 7 give "12-3-7".
            val.U(new global::fensato.VMN(global::fensato.VMA.STRING, value.o() + "-" + value.Z() + "-" + value.GX()));
        }

        private static void ToTimeString(global::fensato.VMX val)
        {
            // NOTE: Extended SQL requires string literal to be quoted.
            global::fensato.VMN res = val.dz();
            global::fensato.rP value = (global::fensato.rP)res.V();
            // Joins Gh(), Gs() and Gm() with colons, so parts 9, 5 and 30 give "9:5:30".
            val.U(new global::fensato.VMN(global::fensato.VMA.STRING, value.Gh() + ":" + value.Gs() + ":" + value.Gm()));
        }
    }
}
