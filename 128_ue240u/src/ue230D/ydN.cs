/*
 * Overrides seven MIO capability checks (qq, qc, qi, qe, qA, qT, qF); all seven return false when
 * hasFeedUrl holds, and all but qe return false after a schema error. Otherwise they answer from
 * tableSchema's other:* entries, bqu.rG settings and a ydH whereTranslator. qG loads the schema
 * into fields, reads the Url-derived flags, fills the virtual-table caches through
 * FixBadTableName, calls base.qG and then passes index columns to U; the checks read the fields it
 * sets. qi may store a column-not-found error, which qr throws after base.qr. tableSchema is kept
 * across statements, while usesVirtualMappingForTable and kvmap reset in each qG.
 */
using System;
using System.Transactions;

namespace ue230D {
using ue230D;
using ue230D.yNl;
using WW = ue230D.yNl.WWW;
using y = ue230D.pd;


    internal class ydN : MIO {


        protected internal MLb Table;


        protected internal MLs SelectStatement;


        protected internal String parentEntitySetName;


        /// <summary>
        /// Maps lowercased table names to yHO.x results; FixBadTableName creates and fills it, and
        /// DoesVirtualTableExist reads it.
        /// </summary>
        protected internal rtH<string, bool> virtualTablesList;



        public override MIM qr( rOd Connection) {
            // lock(this) makes qr calls on one instance run one at a time; the stored error
            // surfaces here, after base.qr, rather than inside qi.
            lock(this) {
            MIM recordSet = base.qr( Connection);



            if (delayedException != null) 
            {
             throw delayedException;
            }

            return recordSet;
            }
        }



        protected internal override MIM qG( MLs SelectStatement) {
            // Shortcuts to the Table
            this.Table = SelectStatement.eH();
            this.SelectStatement = SelectStatement;

            // These two reset for each statement; qc rebuilds kvmap lazily, and the qe, qA and qi
            // paths may clear usesVirtualMappingForTable again.
            usesVirtualMappingForTable = true;
            kvmap = null;

        

            try {
            this.useSimpleFormula = pd.Ak( bqu.rG("SupportsFormulas"), this.useSimpleFormula);
           
            // tableSchema is fetched only while null, so a schema loaded earlier on this instance,
            // here or in qq, is reused for later statements.
            if (this.tableSchema == null) {
                this.tableSchema = cb.X( bqu, this.Table.O(), this.Table.I(), this.Table.f(), true, false);
            }
            this.tableKind = pd.AM( tableSchema.ck("other:TableKind"), "");
            this.tableHref = pd.AM( tableSchema.ck("other:TableHref"), "");
            // supportsOffset starts from the schema's other:SupportsOffset and is cleared when
            // UseClientSidePaging reads true; qT returns it.
            this.supportsOffset = pd.Ak( tableSchema.ck("other:SupportsOffset"), this.supportsOffset );
            if (supportsOffset) {
                this.supportsOffset = !pd.Ak( bqu.rG("UseClientSidePaging"), false);
            }

            this.mTableModel = cb.E( bqu, SelectStatement.eH().O(), SelectStatement.eH().I(), SelectStatement.eH().f());



             } catch (Exception ex) {
                // Any failure while loading the schema nulls tableKind and mTableModel and sets
                // fetchSchemaError, which makes qq, qc, qi, qA, qT and qF return false.
                this.tableKind = null;
                this.mTableModel = null;

                this.fetchSchemaError = true;
            }








            // These Url-derived values are outside the try, so they are set even after a schema
            // error.
            this.aadVersion = yte.l(bqu, bqu.rG("Url"));
            this.isPreview = yte.I(bqu, bqu.rG("Url"));
            this.isMetadata = yte.U(bqu, bqu.rG("Url"));
            this.ReservedPWords = yte.D(bqu);



            if (isPreview) 
            {
                this.j(default(rOp));
            }

            // FixBadTableName fills virtualTablesList, DVModeEnabled and
            // overriddenMapForCurrentColumn, which qi, DoesTableExistForColumn and
            // makeWhereTranslator read.
            this.FixBadTableName(SelectStatement);

            MIM returnRecordSet = base.qG(SelectStatement);


            // Each index column from whereTranslator.C().R() is walked, and every name from its
            // j(...).l() enumerator goes to U paired with that index column; the finally disposes
            // the enumerator even if U throws.
            yru indexColumns = this.whereTranslator.C().R();
            while (indexColumns.Wr()) {
                rOr indexColumn = (rOr)indexColumns.WL();
                yyM<object> e = this.whereTranslator.C().j(indexColumn).l();
                try {
                    while (e.MoveNext()) {
                        object columnName = e.Current;
                        // When b() holds the name as a key or HW accepts it, U receives
                        // ((MHe)columnName).I() instead of the object itself.
                        if (((b() != null) && b().ContainsKey(columnName)) || this.HW(columnName)) {
                            U(((MHe)columnName).I(), indexColumn);
                        } else {
                            U(columnName, indexColumn);
                        }
                    }
                } finally {
                    if (e != null) {
                        ((IDisposable)e).Dispose();
                    }
                }
            }



            return returnRecordSet;

       		
        }




        /// <summary>
        /// Only an MHe goes to the overload below; any other object, null included, gives false.
        /// </summary>
        public virtual Boolean HW(object column) {

    	  if (column is MHe) {
    		  return HW((MHe) column);
    	  }

    	  return false;
        }


        public virtual Boolean HW( MHe column) {

    	  // True only when g() equals MKK.mK and the column is also an MHJ.
    	  Boolean returnBool = ((column.g() == MKK.mK) && (column is MHJ));


    	  return returnBool;
        }








        /// <summary>
        /// Returns false on a feed URL, a schema error or a null mTableModel, and also when
        /// anything inside the try throws.
        /// </summary>
        protected internal override bool qq( MHO column) {

            if (this.hasFeedUrl()) {
                return false;
            } else if (this.fetchSchemaError) 
            {
              return false;
            } else if (!(this.mTableModel != null)) 
            {
              return false;
            } else {
                bool supportsExp = true;

                try {
      if (!(this.tableSchema != null)) {
        this.tableSchema = cb.X( this.bqu, null, null, Table.f(), true, false);
      }



                    // This local tableKind shadows the field and is read fresh from tableSchema.
                    String tableKind = this.tableSchema.ck("other:TableKind");

                    // By De Morgan this is true only when pd.bF is false for tableKind, tableKind
                    // equals "navigation_set" and other:executeAsSP reads true; then
                    // whereTranslator.j decides. In every other case the translator is configured
                    // and both isWhereSupported and wV must hold.
                    if (!(pd.bF(tableKind) || (!tableKind.Equals("navigation_set")) || (!pd.Ak(this.tableSchema.ck("other:executeAsSP"), false)))) {
                        
                        supportsExp = this.whereTranslator.j( column, (Le)bqu, Table.f());
                    } else {
                        makeWhereTranslator();


                        supportsExp = this.isWhereSupported() && this.whereTranslator.wV( SelectStatement);
                    }
                    
              

                } catch (Exception ex) {
                    supportsExp = false;
                }

                return supportsExp;
            }
          }



        /// <summary>
        /// Loads the current settings into whereTranslator before qq asks wV; qq, its caller here,
        /// has already ruled out a null mTableModel, which mTableModel.b() below needs.
        /// </summary>
        protected internal virtual void makeWhereTranslator() {

    	  this.whereTranslator.wD(this.tableSchema.ck("other:TableKind"));
          this.whereTranslator.wN(this.useSimpleFormula);
          this.whereTranslator.wT(pd.Ak(this.bqu.rG("SupportsLike"), this.supportsLike));

          // supportsDollar tests the field tableKind, while wD above is given the schema's
          // other:TableKind directly.
          Boolean supportsDollar = pd.At(this.tableKind, "navigation_set") || pd.At(this.tableKind, "navigation_single");
            
          this.whereTranslator.ww(supportsDollar);
          this.whereTranslator.O(this.mTableModel);
          this.whereTranslator.I(ytJ.b(this.parentEntitySetName, this.bqu));
          this.whereTranslator.l(this.ignoreReservedWords);
          this.firstTableRequiresParent = ytJ.b(this.mTableModel.b(), this.bqu, this.SelectStatement, pd.Ak(this.tableSchema.ck("other:ParentIsSingle"), false));
          if (supportsDollar && firstTableRequiresParent) {
              // The argument is the index just past tableHref's last '/': for "A/B" LastIndexOf is
              // 1, giving 2; with no '/' it is -1, giving 0.
              this.whereTranslator.wA(yys.Q(this.tableHref, this.tableHref.LastIndexOf('/') + 1));
          }
          this.whereTranslator.w(((Le)this.bqu).Bu("MaxFilterLength", this.whereTranslator.f()));

          // wH runs only under Q(), the condition under which FixBadTableName creates the
          // virtualTablesList that DoesVirtualTableExist reads.
          if (Q()) {
              this.whereTranslator.wH(DoesVirtualTableExist(this.tableSchema.w()));
          }   
        }




        /// <summary>
        /// Starts from W and turns false when pd.bF holds for ydH.Q's result or when ydH.Q throws.
        /// </summary>
        protected internal override bool qc( MLO column) {

            if (this.hasFeedUrl()) {
                return false;
            } else if (this.fetchSchemaError) 
            {
              return false;
            } else  {
                bool supportsOrder = this.W;

                // In preview mode kvmap is built once per statement from its column list; qG sets
                // it back to null for the next one.
                if (this.isPreview && this.kvmap == null) {
                    this.kvmap = ydH.O( SelectStatement.eW(), this.ReservedPWords);
                }

                try {
                    String result = ydH.Q( column, this.mTableModel, "", this.tableKind, this.usesVirtualMappingForTable, this.ReservedPWords, this.kvmap);
                    if (pd.bF(result)) {
                        supportsOrder = false;
                    }
                    
      

                } catch (Exception ex) {
                    supportsOrder = false;
                }

                return supportsOrder;
            }
        }



        protected internal override bool qi( MHM column) {
            if (this.hasFeedUrl()) {
                return false;
            } else if (this.fetchSchemaError) 
            {
              return false;
            } else  {
                // The base answer stands unless a branch below changes it; the Q() branch never
                // changes it and may only store delayedException.
                bool supportsExp = base.qi( column);

                if (this.Q() && !(column is McW) && (column is MNO)) {


     			        // colDoesNotExist holds DoesTableExistForColumn for the main Table: when
     			        // false the column's own U() table is looked up in virtualTablesList, when
     			        // true Table.f() is.
     			        bool colDoesNotExist = isOptionalColumn(column);
                bool columnNotFound;
                if (!colDoesNotExist) {
                     columnNotFound = !IsColumnTableVirtual(column) && !isDynamicColumnOverriden(column);
                } else {
                     columnNotFound = !DoesVirtualTableExist(Table.f()) && !isDynamicColumnOverriden(column);
                }

                // isDynamicColumnOverriden returns true for columns missing from the map, so a
                // column is flagged only when the map holds it with a false value and the table
                // lookup also fails.
                if (columnNotFound) {
                    this.delayedException = ybb.E( "500", "The column '{0}' was not found.", new object[] { column.I() });
                }


                } else if ((column is MHv) && (this.isPreview || this.isMetadata || pd.At("count", column.I()) || pd.bF(this.bqu.rG("Url"))) ) {
                     MHv funcColumn = (MHv)column;

                    // Each of the preview and metadata translations clears
                    // usesVirtualMappingForTable when it runs; metadata is tried only if preview
                    // did not accept the column.
                    if (this.isPreview) {
                        supportsExp = ydH.R(funcColumn, this.ReservedPWords);

                        this.usesVirtualMappingForTable = false;
                    }

                    if (!supportsExp && this.isMetadata) {
                        supportsExp = ydH.C(funcColumn, this.ReservedPWords);
						this.usesVirtualMappingForTable = false;
                    }

                    // A function that pd.At matches to "count" is refused outright when
                    // isCountSupported is false.
                    if (pd.At(funcColumn.I(), "count") && !isCountSupported()) {
                        return false;
                    }

                    // t() == 0 is the no-argument case. Because of the else, count() on a
                    // navigation_set table ends true when supportsExp is false here, and false
                    // when supportsExp is already true.
                    if (!supportsExp && pd.At(funcColumn.I(), "count") && (!(funcColumn.E().t() != 0) || (funcColumn.E().t() == 1 && (funcColumn.E().S(0) is MNO)))) {
                        supportsExp = true;
                    }

                    else if (supportsExp && pd.At(funcColumn.I(), "count") && this.tableKind.Equals("navigation_set")) {
                        supportsExp = false;
                    }
                }
        

                return supportsExp;
            }
        }



        /// <summary>
        /// Does not test fetchSchemaError; the result is aadVersion narrowed to ydH.S returning
        /// non-null, and once S returns, null or not, usesVirtualMappingForTable is cleared.
        /// </summary>
        protected internal override bool qe( MHO column) {

            if (this.hasFeedUrl()) {
                return false;
            } else  {
                bool supportsExp = this.aadVersion;

                try {
                    if (supportsExp) {
                        supportsExp = !(ydH.S( column, this.mTableModel, true, "") == null);

    					this.usesVirtualMappingForTable = false;
                    }
                } catch (Exception ex) {
                    supportsExp = false;
                }

                return supportsExp;
            }
        }



        /// <summary>
        /// For a non-null batchInvoke the result equals isPreview, and usesVirtualMappingForTable
        /// is set to its opposite; a null batchInvoke gives true and changes nothing.
        /// </summary>
        protected internal override bool qA( MHf batchInvoke) {
            if (this.hasFeedUrl()) {
                return false;
            } else if (this.fetchSchemaError) 
            {
              return false;
            } else if (batchInvoke == null) 
            {
              return true;
            } else {
                this.usesVirtualMappingForTable = !this.isPreview;
                
                return !this.usesVirtualMappingForTable;
            }
        }



        /// <summary>
        /// Past the feed URL and schema error checks, the last two branches together return
        /// supportsOffset.
        /// </summary>
        protected internal override bool qT(  MHO orderBy) {
            if (this.hasFeedUrl()) {
                return false;
            } else if (fetchSchemaError) 
            {
              return false;
            } else if (!this.supportsOffset) {
                return false;
            } else {
                return this.supportsOffset;
            }
        }




        protected internal override bool qF(  MHO SelectStatement) {
            if (this.hasFeedUrl() || (!this.isWhereSupported())) {
                return false;
            } else if (this.fetchSchemaError) {
                return false;
            } else {
                Boolean returnBool = this.Y;

                // Starts from Y; the empty catch keeps returnBool at the value it held when an
                // exception was thrown.
                try {
                    if (returnBool) {
                        returnBool = !pd.Ak( this.bqu.rG("UseClientSidePaging"), false);
                        // The literal is the Equals receiver, so a null tableKind compares false
                        // instead of throwing.
                        if (returnBool && ("navigation_set".Equals( this.tableKind) || "navigation_single".Equals( this.tableKind))) {
                            returnBool = false;
                        }

                    }
  

                } catch (Exception ex) {
                }

                return returnBool;
            }
        }




        /// <summary>
        /// When pd.bF is false for the FeedURL setting, all seven capability checks return false.
        /// </summary>
        private Boolean hasFeedUrl() {

    		
            if (!pd.bF(this.bqu.rG("FeedURL"))) {
    	      return true;
        	} else {
        	  return false;
            }
        }
  
  
  
        protected internal virtual Boolean isCountSupported() {
            Boolean returnBool = ((Le)this.bqu).BJ("SupportsCount", true);

            return returnBool;
        }



        protected internal virtual Boolean isWhereSupported() {
            Boolean returnBool = ((Le)this.bqu).BJ("SupportsFilter", true);

            return returnBool;
        }
  
  








        /// <summary>
        /// Returns true for a column the map lacks, and otherwise the value FixVirtualModeForTable
        /// stored for it.
        /// </summary>
        private Boolean isDynamicColumnOverriden( MHM column) {
            Boolean returnBool = !this.overriddenMapForCurrentColumn.ContainsKey(column);

          if (!returnBool) {
            returnBool = this.overriddenMapForCurrentColumn.j(column);
          } else {
              returnBool = true;
            }
            return returnBool;
        }



        /// <summary>
        /// qi stores this DoesTableExistForColumn result for the main Table as colDoesNotExist.
        /// </summary>
        private Boolean isOptionalColumn(MHM column) {
            Boolean returnBool = this.DoesTableExistForColumn(this.Table, column);

            return returnBool;
        }

        /// <summary>
        /// A column without Fp() counts as matching. Otherwise the two Lp(MzH…, false) results
        /// choose the test: first false, table name only when DVModeEnabled; first true and second
        /// false, I() values and table name when DVModeEnabled; both true, O(), I() and table name
        /// regardless of DVModeEnabled.
        /// </summary>
        private Boolean DoesTableExistForColumn(MLb mTable, MHM column) {
            if (column.Fp() == null) {
                return true;
            }
      
          string mI = column.U();
          string mI2 = column.Fp().I();
          string mO = column.Fp().O();

            Boolean returnBool;

            if (!((Le)this.bqu).Lp(MzH.LqKTdPOvCQ, false)) {
                returnBool = !this.DVModeEnabled || HasMatchingTableName(mTable.f(), mI);
            } else if (!((Le)this.bqu).Lp(MzH.EToxthUeSg, false)) {
                returnBool = !this.DVModeEnabled || (IsTablePresent(mTable.I(), mI2) && HasMatchingTableName(mTable.f(), mI));
            } else {
                returnBool = HasMatchingCatalog(mTable.O(), mO) && IsTablePresent(mTable.I(), mI2) && HasMatchingTableName(mTable.f(), mI);
            }

            return returnBool;
        }


        private void FixBadTableName( MLs SelectStatement) {

            // Runs only under Q() and without a schema error; DVModeEnabled becomes true when the
            // statement lists at least one table.
            if (!(Q() && !this.fetchSchemaError)) {
                return;
            }

            Mbq<MNf> tablesList = SelectStatement.Fe();
            this.DVModeEnabled = tablesList != null && tablesList.t() > 0;

            if (!(this.virtualTablesList != null)) {
                this.virtualTablesList = new rtH<string, bool>();
            }

            Mbq<MHM> columnsList = SelectStatement.eW();
            Mbv<MNf> e = tablesList.U();

            try {
            while (e.MoveNext()) {
                MNf tableReference = e.Current;
                string tableName = tableReference.U();
                MLb table = tableReference.v();

                // Keys are lowercased to match DoesVirtualTableExist, and a cached name is
                // skipped, so each table's schema is loaded once per instance.
                if (!virtualTablesList.ContainsKey(tableName.ToLower())) {
                    // An exception before y leaves the name uncached, so a later call retries it;
                    // one after y keeps the entry but leaves that table's column mapping
                    // incomplete.
                    try {
                        rOb dataviewSchema = cb.X( bqu, table.O(), table.I(), table.f(), true, false);
                        vW dataviewTableSchema = cb.E( bqu, table.O(), table.I(), table.f());
                        Boolean isTableInDVMode = yHO.x( bqu, dataviewSchema, table, dataviewTableSchema);
                        
                        virtualTablesList.y(tableName.ToLower(), isTableInDVMode);
                        

                        FixVirtualModeForTable( columnsList, dataviewTableSchema, table);

                    } catch (Exception ex) {
                        // Ignore
                    }
                }
            }
            } finally {
                if (e != null) {
                    ((IDisposable)e).Dispose();
                }
            }

            // The main Table is keyed by Table.f() while joined tables use their reference's U();
            // its column entries are written after the loop.
            if (!virtualTablesList.ContainsKey(Table.f().ToLower())) {
                virtualTablesList.y(Table.f().ToLower(), yHO.x( bqu, tableSchema, Table, mTableModel));
            }

            FixVirtualModeForTable( columnsList, mTableModel, this.Table);

        }




        /// <summary>
        /// The mTableModel parameter shadows the field; each column matched to table by
        /// DoesTableExistForColumn maps to the model's b(column.I()).
        /// </summary>
        private void FixVirtualModeForTable(Mbq<MHM> columnsList, vW mTableModel, MLb table) {

          MHM column;

            Mbv<MHM> e = columnsList.U();
            try {
			 while (e.MoveNext()) {
    			column = e.Current;
                if (DoesTableExistForColumn( table, column)) {
                    overriddenMapForCurrentColumn.y( column, mTableModel.b( column.I()));
                }
            }
            } finally {
                if (e != null) {
                    ((IDisposable)e).Dispose();
                }
            }
        }




         private Boolean IsColumnTableVirtual(MHM column) {
             Boolean returnBool;

             // Unlike DoesTableExistForColumn, a column without Fp() gives false here.
             if (column.Fp() == null) {
                returnBool = false;
             } else {
                returnBool = DoesVirtualTableExist(column.U());
             }

             return returnBool;
         }




         /// <summary>
         /// Names are lowercased to match the stored keys, and unknown names give false.
         /// </summary>
         private Boolean DoesVirtualTableExist(String tableName) {
             Boolean returnBool;
             String tableNameLower = tableName.ToLower();
             
             if (virtualTablesList.ContainsKey(tableNameLower)) {
                returnBool = virtualTablesList.j(tableNameLower);
             } else {
                returnBool = false;
             }

             return returnBool;
         }






    	/// <summary>
    	/// This and the two helpers below each return pd.At on their two arguments.
    	/// </summary>
    	private Boolean IsTablePresent(String expSchemaName, String tableNameFromColumn) {
            Boolean returnBool = pd.At( expSchemaName, tableNameFromColumn);
            return returnBool;
    	}
  
  
    	private Boolean HasMatchingCatalog(String tableCatalogFromSchema, String tableCatalogFromColumn) {
            Boolean returnBool = pd.At( tableCatalogFromSchema, tableCatalogFromColumn);
            return returnBool;
    	}


    	private Boolean HasMatchingTableName(String tableNameFromSchema, String tableNameFromColumn) {
            Boolean returnBool = pd.At( tableNameFromSchema, tableNameFromColumn);
            return returnBool;
    	}


        /// <summary>
        /// Q gates FixBadTableName, qi's column check and the wH step in makeWhereTranslator.
        /// </summary>
        public virtual Boolean Q() {

            Boolean returnBool = yHO.n( (Le)bqu);
            return returnBool;
        }







        // Connection properties.
        protected internal bool useSimpleFormula = false;
        /// <summary>
        /// Reset to true in qG; cleared by qi's preview and metadata paths and by qe, and set by qA
        /// to the opposite of isPreview.
        /// </summary>
        protected internal bool usesVirtualMappingForTable = true;
        protected internal bool isPreview = false;
        protected internal bool isMetadata = false;
        protected internal bool aadVersion = false;
        protected internal bool supportsLike = true;
        protected internal bool supportsOffset = true;
        /// <summary>
        /// Set only in qG's catch; tested by every capability check except qe, and by
        /// FixBadTableName.
        /// </summary>
        protected internal bool fetchSchemaError = false;
        protected internal string ignoreReservedWords = "any";

        // Schema related members.
        protected internal vW mTableModel = null;
        protected internal rOb tableSchema = null;

        /// <summary>
        /// Null after a schema error; read by makeWhereTranslator, qc, qi and qF.
        /// </summary>
        private String tableKind = null;
        private String tableHref = null;

        private String[] ReservedPWords = null;

        private rtH<string, string> kvmap = null;
        protected internal ydH whereTranslator = new ydH();
        protected internal bool firstTableRequiresParent = false;
        /// <summary>
        /// Stored by qi when a column is reported missing and thrown by qr after base.qr.
        /// </summary>
        protected internal fA delayedException = null;

        protected internal Boolean DVModeEnabled = false;
        /// <summary>
        /// Filled by FixVirtualModeForTable and read by isDynamicColumnOverriden.
        /// </summary>
        protected internal rtH<MHM, bool> overriddenMapForCurrentColumn = new rtH<MHM, bool>();

        }

}
