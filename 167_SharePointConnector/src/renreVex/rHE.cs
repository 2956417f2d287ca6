/*
 * Answers true or false for query nodes and conditions, mostly by comparing the name of the table
 * the current query targets against fixed lists of table names. KK runs before handing the query
 * to the base class and records whether the target table's name matches "_Versions". KY later
 * reads that flag, so its answer reflects the most recent KK call. For other tables, KY looks up
 * column metadata and returns false for columns that are marked unfilterable or typed "Lookup_Id",
 * passing such conditions to y first.
 */
namespace renreVex
{
    internal class rHE : Co
    {
        /// <summary>
        /// Set only by KK and false until KK has run, so KY treats the table as a non-version table
        /// until then.
        /// </summary>
        private bool isVersionsTable = false;
        protected internal override bool KE(nQQ node)
        {
            // Only nbs nodes can yield true; any other node type is rejected before the table
            // check.
            if (!(node.a() is nbs))
            {
                return false;
            }
            // "Documents" is in this list but not in the lists used by Ki and KR.
            if (this.IsCurrentTableOneOf("Groups", "Roles", "Users", "Lists", "Subsites", "Documents"))
            {
                return false;
            }
            return true;
        }


        protected internal override bool Kj(nKm condition)
        {
            bool supported = false;
            return supported;
        }


        protected internal override bool Ki(nKm condition)
        {
            if (this.IsCurrentTableOneOf("Groups", "Roles", "Users", "Lists", "Subsites"))
            {
                return false;
            }
            return true;
        }


        protected internal override bool KF(nKm condition)
        {
            bool supported = false;
            return supported;
        }


        protected internal override bool KY(nKm condition)
        {
            // Only nKI conditions get table-specific handling; every other condition goes straight
            // to the base class.
            if (condition is nKI)
            {
                nKI comparison = ((nKI)(condition));
                // On a version table, only an Equal comparison returns true here: one side must be
                // an nbs and the other must match "id" through bw.Yu, checked in both orders.
                // Anything else is handed to y and then to the base class.
                if (this.isVersionsTable)
                {
                    if (comparison.v() == nYA.Equal)
                    {
                        if ((((object)(comparison.P())) is nbs) && bw.Yu(comparison.s(), "id"))
                        {
                            return true;
                        }
                        if (((((object)(comparison.e())) is nbs) && bw.Yu(comparison.N(), "id")))
                        {
                            return true;
                        }
                    }
                    this.y(condition);
                }
                else
                {
                    try
                    {
                        // A Ym thrown while reading metadata is swallowed, so a failed lookup ends
                        // in the base class answer rather than an error.
                        om metadata = lV.a(this.bgl, this.bgm.C().a().D());
                        nbs column = null;
                        // The e() side is preferred; P() is used only when e() is not an nbs.
                        if (((object)(comparison.e())) is nbs)
                        {
                            column = ((nbs)(comparison.e()));
                        }
                        else
                        {
                            if (((object)(comparison.P())) is nbs)
                            {
                                column = ((nbs)(comparison.P()));
                            }
                        }
                        if (column != null)
                        {
                            nmt columnInfo = metadata.k(((nKH)column).v(), column.m());
                            if (columnInfo != null)
                            {
                                // A column is turned away either by its Filterable entry, read
                                // through bw.YE with true as the second argument, or by a
                                // "Lookup_Id" data source type.
                                if ((!(bw.YE(columnInfo.Yd("Filterable"), true)) || bw.Yu("Lookup_Id", columnInfo.Yd("other:datasourcedatatype"))))
                                {
                                    this.y(condition);
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Ym)
                    {
                    }
                }
            }
            return base.KY(condition);
        }


        protected internal override CF KK(nQo query)
        {
            // Reset on every call, so the flag from an earlier query never carries over when
            // bgm.C() or its a() is null.
            this.isVersionsTable = false;
            if (((bgm.C() != null) && (bgm.C().a() != null)))
            {
                nQG table = bgm.C().a().YE();
                // The table name is tested against the "_Versions" suffix that rHx.G appends to
                // version view names.
                if (bw.TS(table.X(), "_Versions", true))
                {
                    isVersionsTable = true;
                }
            }
            return base.KK(query);
        }


        protected internal override bool KR(nQG table)
        {
            // When table.C() holds, only the current table's absence from the list matters;
            // otherwise the base class decides.
            if ((table.C()))
            {
                return !IsCurrentTableOneOf("Groups", "Roles", "Users", "Lists", "Subsites");
            }
            return base.KR(table);
        }


        private bool IsCurrentTableOneOf(params string[] tableNames)
        {
            // Returns false when bgm is null or has no current table, so callers fall through to
            // their default answer.
            if (((bgm != null) && (bgm.C().s() != null)))
            {
                nKw currentTable = bgm.C().s();
                string currentName = currentTable.D();
                foreach (string tableName in tableNames)
                {
                    if (pmC.N(currentName, tableName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
