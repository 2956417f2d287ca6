namespace dgp230B {
    /// <summary>Implements the DeleteStatement class for the MongoDB provider.</summary>
    internal sealed class PuL : PuT {
        /// <summary>
        /// Cached column metadata for the target table; filled on the first call to AH and reused
        /// afterwards.
        /// </summary>
        private PTk<PTG> columnsMeta;
        
        /// <summary>Initializes a new instance of the DeleteStatement class.</summary>
        /// <remarks>This constructor is used to set defaults for certain properties that help control how the
        /// statement is executed.</remarks>
        public PuL()  {
            C = (jWG)67;
        }
        
        /// <summary>Checks to see if the provider supports DELETE queries.</summary>
        /// <remarks>This method is run before the DELETE statement is executed - if the provider does not
        /// support DELETE queries, the execution is canceled and an exception is thrown.</remarks>
        protected internal override void Mx() {
            base.Mx();
            // The check only runs when s is set, and only rejects the statement when the parsed
            // query actually holds a DELETE part.
            if (s && !bni.bK(Zy.d) && ((RZ)this).C.fM() != null)
                throw Zc.q("DeleteStatement", "The provider does not allow the \"{0}\" operation.", new object[] {
                            "DELETE"});
        }
        
        /// <summary>Returns the number of rows affected.</summary>
        /// <returns>The number of rows affected.</returns>
        protected internal override int NV(FR queryExecutor, PHR queryResult) {
            // When the query has no WHERE-like part and option 143 is on, the affected-row count
            // is reported as zero instead of being counted.
            if (((RZ)this).C.X().AQ() == null && bni.we((jWG)143, false))
                return 0;
            else
                return base.NV(queryExecutor, queryResult);
        }
        
        /// <summary>
        /// True only when a DELETE part with its inner clause is present; Au relies on the same
        /// chain of null checks.
        /// </summary>
        protected internal override bool AK() {
            return ((RZ)this).C != null && ((RZ)this).C.fM() != null && ((RZ)this).C.fM().o() != null;
        }
        
        /// <summary>Retrieves the name of the table for which the DELETE query is to be processed.</summary>
        /// <returns>The table name specified in the DELETE query.</returns>
        protected internal override PcF Au() {
            PcH delete;
            PcF result;
            // Any missing link in the chain yields a null table name instead of an exception.
            if (((RZ)this).C != null && ((RZ)this).C.fM() != null && ((RZ)this).C.fM().o() != null) {
                delete = ((RZ)this).C.fM().o();
                result = delete.AY();
            } else
                result = null;
            return result;
        }
        
        /// <summary>Return the DELETE query that deletes the rows listed in the #Temp table.</summary>
        /// <param name="columns">The list of columns in the table.</param>
        /// <returns>A string containing the generated query.</returns>
        protected internal override string NQ(PTk<PTG> columns, jWj[] keyvalues) {
            // Key columns use the value of sO when it is not empty, and fall back to the name from
            // a() otherwise.
            PTk<PTG> clist = new PTk<PTG>();
            foreach (jWj kv in keyvalues) {
                clist.Add(new PLX(!Ga.UG(kv.sO()) ? kv.sO() : kv.a()));
            }

            //Build the grammar for #TEMP
            Pcc createTemp = new Pcc(null);
            // The temporary table sits in the same catalog and schema as the target, and its name
            // is the target name with "#Temp" appended.
            createTemp.TT(new PcF(this.M.k(), this.M.c(), this.M.D() + "#Temp"));
            createTemp.TC(clist);

            // The DELETE is joined to a query over the #Temp key columns, so only rows listed
            // there are removed.
            PLP deleteTemp = new PLP(null);
            deleteTemp.TT(this.M);
            deleteTemp.G(createTemp);

            PHF phf_temp = PHF.E();
            phf_temp.q(deleteTemp);

            return phf_temp.J();
        }

        protected internal override string xA(PTk<PTG> columns) {
            PHF phf = PHF.E();
            string table = phf.YL(this.M);

            vkk sb = new vkk();
            // No WHERE clause is added, so this text deletes every row of the table.
            sb.PV("DELETE FROM ").PV(table);

            return sb.ToString();
        }

        protected internal override bool Aw() {
            // Bulk delete is chosen when option 13 equals "General" or the capability list for the
            // query contains BULK_DELETE.
            return (Ga.uQ("General", bni.bP((jWG)13)) || Ga.ul(bni.bQ(((RZ)this).C.X()), "BULK_DELETE")); 
        }

        protected internal override int AN()
        {
            int iRetVal = base.m;
            return iRetVal;
        }

        protected internal override PTk<PTG> AH() 
        {
            if (columnsMeta == null) {
                Pkk dm = (Pkk)x.Ns(typeof(Pkk));
                columnsMeta = dm.Nx(q(), this);
            }

            return columnsMeta;
        }
    }
}
