/*
 * Reworks the select list in the ATq.Select state so that it keeps a column where one can be
 * found. SystemVariableRef items are dropped unless m_isDevCenter or m_isSup is set. If that
 * leaves nothing, or the list was empty, a single replacement is chosen from the source unit of
 * m_qualifier, using key information from m_con. Outside ATq.Select, or when neither bct.Ir()
 * holds nor bct.Io().t is ATq.None, the list is returned untouched.
 */
namespace QueryRewriting
{
    internal sealed class DefaultColumnInjector : ml
    {

        private IClusterContext m_con;
        private bool m_isDevCenter;
        private SqlParser m_qualifier;
        private bool m_isSup;

        protected override ItemList<T> Rewrite<T>(ItemList<T> original)
        {
            if (bcr == ATq.Select)
            {
                if (!(bct.Ir() || bct.Io().t == ATq.None))
                {
                    return original;
                }
                ItemList<T> audit = new ItemList<T>();
                bool modified = false;

                T current;
                using (ItemEnumerator<T> e = original.n())
                {
                    while (e.MoveNext())
                    {
                        current = e.Current;
                        // Example: with both flags false, [SystemVariableRef, ColumnRef c] becomes
                        // [c]. With either flag set, nothing is dropped.
                        if (current is SystemVariableRef && !m_isDevCenter && !m_isSup)
                        {
                            modified = true;
                        }
                        else
                        {
                            audit.Add(current);
                        }
                    }
                }
                // When nothing was dropped and original.U() is nonzero, the original is returned.
                // An original whose U() is 0 falls through to the replacement column even though
                // nothing was dropped.
                if (!modified && original.U() != 0)
                {
                    return original;
                }
                else if (audit.U() > 0)
                {
                    return audit;
                }
                else
                {
                    // Vs() is read before the m_con check, so m_qualifier.w() is needed even when
                    // the constant column ends up being used.
                    ColumnSpec2 unit = m_qualifier.w().Vs();
                    if (m_con == null)
                    {
                        // Without m_con the keys cannot be queried, so the constant COLUMN0 column
                        // with the number literal 1 is used instead.
                        audit.Add((T)(object)new SystemVariableRef("COLUMN0", new Literal(ParameterKind.Number, "1")));
                        return audit;
                    }
                    // Without a source unit the constant COLUMN0 column is used, so the select keeps a
                    // column.
                    if (null == unit)
                    {
                        audit.Add((T)(object)new SystemVariableRef("COLUMN0", new Literal(ParameterKind.Number, "1")));
                        return audit;
                    }

                    if (unit.rS())
                    {
                        // select the primary key...
                        ProcedureInfo[] keys = m_con.qV(unit.D(), unit.Q(), unit.e());

                        IItem pk = null;
                        // The first key with CL() true becomes a ColumnRef that uses k.K() for
                        // both name arguments. If no key has it, keys[0] is used, and with no keys
                        // at all the constant COLUMN0 column is used.
                        foreach (ProcedureInfo k in keys)
                        {
                            if (k.CL())
                            {
                                pk = new ColumnRef(unit, k.K(), k.K());
                                break;
                            }
                        }
                        if (pk == null) // no pk is returned in get keys
                        {
                            if (keys.Length > 0)
                            {
                                pk = new ColumnRef(unit, keys[0].K(), keys[0].K());
                            }
                            else // if no keys are returned, we select a constant column
                            {
                                pk = new SystemVariableRef("COLUMN0", new Literal(ParameterKind.Number, "1"));
                            }
                        }
                        audit.Add((T)(object)pk);
                    }
                    else
                    {
                        //default table select (first column)
                        LiveTableTarget zu = unit.P();
                        // The first item of the unit target's VN() list supplies the column name
                        // through P(). If that list is null or its U() is 0, the returned list
                        // stays empty.
                        ItemList<IItem> attrs = zu.VN();
                        if (attrs != null && attrs.U() > 0)
                        {
                            IItem pk = attrs.m(0);
                            ColumnRef attr = new ColumnRef(unit, pk.P());
                            audit.Add((T)(object)attr);
                        }
                    }

                    return audit;
                }
            }
            else
            {
                return original;
            }
        }
    }
}
