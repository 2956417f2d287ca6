/*
 * Decides which select items and criteria can be handed down for one table. The decision depends
 * on the table's saptabletype and on the connection's ReadTableFunction. dO first loads tableName
 * and tableType from the query's Fz, then delegates to base.dO. dc and dF read those two fields,
 * so before a load both fields are empty and an empty tableType counts the same as SAPTable.
 */
using System;
using System.Runtime.CompilerServices;

namespace rys220G
{
    class HiJ : Fms
    {
        /// <summary>
        /// Fills tableName only when base.e accepts the table. tableType comes from the
        /// "other:saptabletype" attribute; if the metadata lookup fails, the exception is swallowed
        /// and the previous tableType is kept.
        /// </summary>
        private void LoadTableType(FvN table)
        {
            bool found = base.e(table);
            if(found) {
                this.tableName = table.o();
                try
                {
                    FKP info = ll.h(bml, null, null, tableName, true, false);
                    this.tableType = info.cv("other:saptabletype");
                }
                #pragma warning disable
                catch (System.Exception) { }
                #pragma warning restore
            }
        }

        protected internal override bool dc(FqJ item)
        {
            bool supported = true;
            if(item is Fcq) {
                String function = item.b();
                // COUNT needs all of these: a connection, a ReadTableFunction other than
                // RFC_READ_TABLE, a known table name, and a table type that is empty or SAPTable.
                if(As.UM("COUNT", function)) {
                    if(bml == null || As.UM(bml.nW("ReadTableFunction"),"RFC_READ_TABLE") || As.Uz(this.tableName)) {
                        supported = false;
                    }
                    else {
                        if(!As.Uz(this.tableType) && !As.UM("SAPTable", this.tableType)) {
                            supported = false;
                        }
                        else {
                            supported = true;
                        }
                    }
                }
                // These aggregates are rejected even if the COUNT check above passed.
                if(As.UM("AVG", function) || As.UM("MAX", function) || As.UM("MIN", function) || As.UM("SUM", function) || As.UM("COUNT_DISTINCT", function)) {
                    supported = false;
                }
            }
            else if(item is FvH) {
				// FvH items follow the inherited n field.
				supported = n;
            }
            else if(item is Fcx) {
                supported = true;
            }
            else if(item is Fco) {
                // Fco items and any kind not listed above are not supported.
                supported = false;
            }
            else {
                supported = false;
            }
            bool result = supported;
            return result;
        }

        protected internal override bool dF(Fql criteria)
        {
            bool supported = true;
            // A non-empty table type other than SAPTable rejects every criterion before its shape
            // is examined.
            if(!As.Uz(this.tableType) && !As.UM("SAPTable", this.tableType)) {
                supported = false;
            }
            else if(criteria is FcF) {
                FcF comparison = (FcF)criteria;
                if(comparison.U() is Fcx && comparison.j() is Fcx) {
                    supported = false;
                }
                else if(comparison.U() is Fvy && comparison.j() is Fvy) {
                    supported = false;
                }
                // Each side must be an Fcx or an Fvy, and the two sides must differ. For example,
                // Fcx against Fvy passes, while Fcx against Fcx or Fvy against Fvy fails.
                if(!(comparison.U() is Fcx) && !(comparison.U() is Fvy)) {
					supported = false;
                }
                if(!(comparison.j() is Fcx) && !(comparison.j() is Fvy)) {
                    supported = false;
                }
                if(!supported) {
				    // The base result is discarded, so the value returned here stays false.
				    base.dF(criteria);
                }
            }
            else {
                supported = base.dF(criteria);
            }
            bool result = supported;
            return result;
        }

        protected internal override Fmu dO(FxK query)
        {
            // The table type is refreshed from the query's table before base.dO runs, so dc and dF
            // see values for this query rather than a previous one.
            this.LoadTableType(query.Fz());
            Fmu result = base.dO(query);
            return result;
        }

		/// <summary>
		/// Both fields stay empty until LoadTableType succeeds for a table.
		/// </summary>
		String tableName = "";
		String tableType = "";
    }
}
