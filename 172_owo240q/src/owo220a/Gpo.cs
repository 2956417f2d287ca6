/*
 * Runs a delete command against a target table in one of four ways. If Y is set, the native SQL
 * text is passed through unchanged. Otherwise the statement is sent formatted, either as is or
 * rewritten as a merge keyed on primary columns. When XdG.I accepts the name from the statement's
 * M() part, source rows are uploaded instead, either as JSON-encoded bound batches or through a
 * memory-table copy; in merge mode they go first into a temporary table built from the target's
 * metadata and are merged from it. cS hands the statement to base.D before ExecuteDelete reads
 * tableMetas. The fields dataUpload, columnIndexes and uploadedRows carry state between PA, which
 * takes result rows, and the upload methods that later count inserted rows.
 */
using System;
using EvdeFen.ODBCm;
using EvdeFen.ODBCm.Internal.qshbI77;
using EvdeFen.ODBCm.Internal.uw4llIJ8Z;
using EvdeFen.ODBCm.Internal.x9moMDwocq;
using EvdeFen.ODBCm.Internal.y9Z3zTaUsj7;
using EvdeFen.ODBCm.Internal.fZJSC9zO9VIbBIJ;
using EvdeFen.ODBCm.Internal.fT33rGShM8TiVIJ;
using EvdeFen.ODBCm.Internal.vG6Y5UMLdClApyI;
using EvdeFen.ODBCm.Internal.eEWIxZ51yr;
using EvdeFen.ODBCm.Internal.jJWHCskfPL71bXN;
using EvdeFen.ODBCm.Internal.xmNk95USnfqiN;
using EvdeFen.ODBCm.Internal.iDGqTGCgjZLr;
using EvdeFen.ODBCm.Internal.dIqeOFkUjEU;
using EvdeFen.ODBCm.Internal.iNfWbglN7W4DCqQ;
using EvdeFen.ODBCm.Internal.qehd9vhwoJWmwwY;
using EvdeFen.ODBCm.Internal.jXTGrDCsehUwg5g;
using EvdeFen.ODBCm.Internal.jd13aJ;
using EvdeFen.ODBCm.Internal.zvCnfPLgq0V;

namespace owo220a
{
    /// The supporter of executing 'DELETE' SQL statement.
    class Gpo : GpY, mI, CB
    {
        /// Metadata of the target tables, keyed by the lower-cased table name.
        VBG<string, ms> tableMetas;
        /// <summary>
        /// Maps each lower-cased result column label to its position. PA fills it from label rows
        /// or takes the VCN a data row holds in Ed(). The upload methods read its "number of rows
        /// inserted" entry, so it must be set before they sum counts.
        /// </summary>
        private VCN columnIndexes = null;
        /// Indicates whether the rows of the target table are uploaded before executing.
        bool dataUpload = false;

        /// The result rows collected while uploading data.
        VCG uploadedRows;

        ///
        /// {@inheritDoc}
        ///
        public void PA(VWX inResultRow)
        {
            string columnLabel;
            // b3 is true when the row's Ed() is null or IF.Uq accepts its "@isschema" value; only
            // rows failing both go down the label-recording branch.
            bool  b3 = inResultRow.Ed() == null || IF.Uq(inResultRow.HH("@isschema"));
            if (!b3){
                columnLabel = inResultRow.HH("ColumnName");
                b3 = (columnIndexes == null);
                if (b3){
                    columnIndexes = new VCN();
                }
                // Labels are compared lower-cased, so names differing only in case share one entry
                // and the first position stays; the position stored is columnIndexes.C() at the
                // moment of insertion.
                b3 = columnIndexes.ContainsKey((object)columnLabel.ToLower());
                if (!b3){
                    columnIndexes.t(columnLabel.ToLower(), (object)columnIndexes.C());
                }
            }
            else{
                // uploadedRows keeps the result of Clone() on ER(), while the non-upload branch
                // below passes ER() itself to b.
                VCG columns = (VCG)inResultRow.ER().Clone();
                b3 = (columnIndexes == null);
                if (b3){
                    // An existing map is kept; only a data row arriving while no map exists
                    // supplies one from its Ed().
                    columnIndexes = (VCN)inResultRow.Ed();
                }

                // With dataUpload set, rows are only stored here; UploadWithBinding and
                // UploadWithMemoryTable later sum their "number of rows inserted" cells.
                b3 = dataUpload;
                if (b3){
                    b3 = (uploadedRows == null);
                    if (b3){
                        uploadedRows = new VCG();
                    }
                    uploadedRows.Add(columns);
                }
                else{
                    VCG values = (VCG)inResultRow.ER();
                    // Outside upload mode each data row goes straight to b with the three count
                    // labels split from one semicolon-separated string, the values and the index
                    // map.
                    b("number of rows updated;number of rows inserted;number of multi-joined rows updated".Split(';'),values, columnIndexes);
                }
            }
        }

        
        /// <summary>
        /// Always returns null, the default value of string.
        /// </summary>
        public string PB()
        {
            string orderString = default(string);
            return orderString;
        }

        ///
        /// {@inheritDoc}
        ///
        public void cS(VTd concreteStmt)
        {
            // base.D receives the statement before ExecuteDelete reads base.k and base.V.
            base.D(concreteStmt);
            try{
                ExecuteDelete();
            }
            catch (Ad jbee){
                // Ad passes through unchanged; any other exception is wrapped in an Ad with
                // "CoreException" and the text IF.nW gives, keeping the original as inner
                // exception.
                throw jbee;
            }
            catch (System.Exception t){
                throw new Ad("CoreException", IF.nW(t), t);
            }
        }

        /// Delete a single row based on the primary key. Alternatively can delete multiple rows based
        /// on denominator column(s). Make sure that the input denominator column(s) can filter the
        /// rows as you want, otherwise, it will make a mistake.
        private void ExecuteDelete()
        {
            try{
                // When Y is true the command text is sent as is, and none of the metadata, upload
                // or merge handling below runs.
                if (Y){
                    ExecuteNative(); return;
                }

                // tableMetas is loaded before any branch, because the merge check, parameter
                // typing and temporary-table creation all look up metadata by lower-cased table
                // name.
                this.tableMetas = cyq.XK(base.k.a());
                XoI delete = base.k.F();
                // dataUpload is only ever switched on here, when the delete statement has an M()
                // part whose name XdG.I accepts; it picks ExecuteWithUpload over ExecuteDirect.
                bool  b3 = delete.M() != null;
                if (b3){
                    string tlb = base.k.F().M().j();
                    bool  b5 = XdG.I(tlb);
                    if (b5){
                        dataUpload = true;
                    }
                }

                bool mergeInsert = false;
                // The "mergeinsert" option is read with false as fallback; when set, C must accept
                // the statement and metadata, otherwise an Ad is thrown before anything is sent.
                b3 = cyq.Ym("mergeinsert", false);
                if (b3){
                    b3 = C(delete,this.tableMetas);
                    if (!b3){
                        throw new Ad("CoreException", "The primary was required for Merge statement.");
                    }

                    mergeInsert = true;
                }
                
                // Four paths result: plain or merge without upload, and row upload or
                // temporary-table merge with upload.
                b3 = dataUpload;
                if (b3){
                    ExecuteWithUpload(mergeInsert, delete);

                }
                else{
                    ExecuteDirect(mergeInsert, delete);
                }
            }
            catch (Ad jbee){
                throw jbee;
            }
            catch (System.Exception t){
                throw new Ad("CoreException", IF.nW(t), t);
            }
        }

        /// Executes the statement directly, or as a Merge statement when merge insertion is enabled.
        private void ExecuteDirect(bool mergeInsert,XoI del){
            XLm stmt = null;
            if (mergeInsert){
                // In merge mode the statement is replaced by the merge built from its column
                // values, and the parameter step below is skipped.
                stmt = BuildMergeStatement(del);
            }
            else{
                stmt = del;
            }
            // GLE with the GLU.cyf setting turns the statement tree into SQL text, which is stored
            // under "sqltext" after IF.Ug.
            XLC formatter = new GLE();
            formatter.jv(GLU.cyf);
            base.V.nT("sqltext", IF.Ug(formatter.jI(stmt), false));

            if (!mergeInsert){
                // o receives base.V, the items and tableMetas only when the command's statement
                // has a non-null, non-empty I() list.
                XpG<XdY> dens = base.k.a().I();
                bool bo = dens != null && dens.o() > 0;
                if (bo){
                    o(base.V, dens, this.tableMetas);
                }
            }
            
            J.fY(new GjL(), base.V , this);
        }

        /// Executes the statement after uploading the rows of the target table.
        private void ExecuteWithUpload(bool mergeInsert, XoI del){
            // A plain upload inserts through UploadRows; merge mode goes through a temporary table
            // that BuildTemporaryMerge joins the target against.
            bool b1 = !mergeInsert;
            if (b1){
                UploadRows(del);
            }else{
                ExecuteWithTemporaryTable(del);
            }
        }

        /// Copies the rows to a temporarily table and merges them into the target table.
        private void ExecuteWithTemporaryTable(XoI del)
        {
            // This name, from del.M(), is where rows are read from via this.U in
            // CopyToTemporaryTable, not the table being changed.
            string table = del.M().j();
            int cnt = 0;
            Xjm temporarilyTable = null;
            System.Exception ex = null;
            // p1 is a separate property set from XBF.F(), passed with base.V to IF.Uq; creation,
            // merge and the z call use p1, while copying writes "sqltext" to base.V.
            VWX p1 = XBF.F();
            IF.Uq(base.V, p1, false);
            bool copied = false;
            XLm stmttemp;
            System.Exception th;
            bool b3;
            try{
                // A null from this.a for the target's WZ() table is treated as the temporary table
                // already existing.
                temporarilyTable = this.a(del.WZ());
                b3 = temporarilyTable == null;
                if (b3){
                    throw new Ad("CoreException", IF.sf("The temporarily table for table '{0}' already exists.", new string[]{ del.j()}));
                }

                stmttemp = I(temporarilyTable, del);
                // L runs the create statement on p1; a false result aborts with the generated SQL
                // in the message.
                b3 = L(p1, stmttemp);
                if (!b3){
                    throw new Ad("CoreException", IF.sf("Create temporarily table '{0}' failed. SQL [{1}]", new string[]{del.j() , XLC.D().jI(stmttemp)}));
                }

                // copied is set only after creation succeeded, so the finally block hands the
                // table to z exactly when it was created, even if copying or merging then fails.
                copied = true;
                CopyToTemporaryTable(table, temporarilyTable, del);
                // cnt keeps its 0 when any earlier step throws, since the merge count is assigned
                // last.
                cnt = DeleteFromTemporaryTable(p1, temporarilyTable, del);
            }
            catch (System.Exception e){
                // The failure is held in ex rather than thrown, so z still runs in finally and M
                // below always receives the count.
                ex = e;
            }
            finally{
                b3 = temporarilyTable != null && copied;
                if (b3){
                    z(p1, temporarilyTable);
                }
            }
            
            // to throw exception out after executing the fetch.
            try{
                // M gets the error text from IF.nW, or null on success; an exception thrown by M
                // itself is wrapped in an Ad.
                b3 = ex != null;
                if (b3){
                    M(cnt, IF.nW(ex));
                }
                else{
                    M(cnt, null);
                }
            }
            catch (System.Exception th1){
                th = th1;
                throw new Ad("CoreException", IF.nW(th), th);
            }
            
        }

        /// Uploads the rows of the target table and reports the number of inserted rows.
        private void UploadRows(XoI del)
        {
            string table = del.M().j();
            VBG<string, string> cvProps = new VBG<string, string>();
            VBG<string, string> tProps = new VBG<string, string>();
            // ResolveParameters fills cvProps with a type string per parameter name and tProps
            // with the source column for each name, and returns the statement that is sent.
            XoI stmt = ResolveParameters(del,cvProps,tProps);
            int cnt = 0;
            System.Exception exUpload = null;
            Fs rw = this.U(table);
            int cvs = cvProps.j() * rw.PT();
            int bindThreshold = IF.z(base.V.HH("_persist_client_binding_threshold"), 0);
            try{
                // cvs is cvProps.j() times rw.PT(), and IF.z is given 0 as fallback for the
                // threshold; with 4 and 250, cvs is 1000, so a threshold of 1000 picks binding
                // while 999 picks the memory table.
                bool b3 = cvs <= bindThreshold;
                if (b3){
                    cnt = UploadWithBinding(stmt, rw, cvProps, tProps);
                }else{
                    cnt = UploadWithMemoryTable(table, stmt, tProps, cvProps);
                }
            }
            catch (System.Exception e){
                // The upload error is kept and passed as text to M along with cnt, which stays 0
                // when the upload threw.
                exUpload = e;
            }

            M(cnt, (exUpload != null ? IF.nW(exUpload) : null));
        }
        
        /// Deletes the rows based on the keys which are selected from the temporary table.
        private int DeleteFromTemporaryTable(VWX p1, Xjm temporaryTable, XoI del){
            int cnt = 0;
            try{
                XLC formatter = new GLE();
                // The merge is formatted by a GLE without the GLU.cyf setting used elsewhere, and
                // its text goes into p1, not base.V.
                XLm stmt = BuildTemporaryMerge(temporaryTable, del);
                string psql = formatter.jI(stmt);
                p1.nT("sqltext", IF.Ug(psql, false));

                // delc is passed to J.fY in place of this instance, and its p() list is read
                // afterwards.
                GpW delc = new GpW();
                J.fY(new GjL(), p1 , delc);
                XEA<VWX> list = delc.p();
                for(int i = 0; i < list.WQ(); i++){
                    VWX vx = list.nu(i);
                    // Rows whose "@isschema" value IF.Us reads as true carry no counts and are
                    // skipped.
                    bool  b3 = IF.Us(vx.HH("@isschema"), false);
                    if (b3){
                        continue;
                    }

                    // cnt is reassigned on each non-schema row, so the updated-plus-inserted sum
                    // of the last such row is returned; a row with 3 updated and 2 inserted yields
                    // 5.
                    cnt = IF.z(vx.HH("number of rows updated"), 0);
                    cnt += IF.z(vx.HH("number of rows inserted"), 0);
                }
            }
            catch (System.Exception t){
                throw new Ad("CoreException", IF.nW(t), t);
            }

            return cnt;
        }
        
        /// Copies the data of the statement to the temporarily table.
        private void CopyToTemporaryTable(string memoryTableName, Xjm temporaryTable, XoI del)
        {
            VBG<string, string> cvProps = new VBG<string, string>();
            VBG<string, string> tProps = new VBG<string, string>();
            // Only the filled cvProps and tProps are used; the returned statement is discarded
            // because stmt is built fresh below.
            ResolveParameters(del,cvProps,tProps);

            // The new XoI targets the temporary table but keeps del's dO() columns, so the same
            // parameters bind into it while rows still come from memoryTableName.
            XoI stmt = new XoI((pU)null);
            stmt.JW(temporaryTable);
            stmt.JP(del.dO());

            System.Exception exTable = null;
            Fs rw = this.U(memoryTableName);
            int cvs = cvProps.j() * rw.PT();
            int bindThreshold = IF.z(base.V.HH("_persist_client_binding_threshold"), 0);
            bool b3;
            try{
                // Same threshold rule as UploadRows; the inserted count returned is dropped here,
                // since the reported count comes from the later merge.
                b3 = cvs <= bindThreshold;
                if (b3){
                    UploadWithBinding(stmt, rw, cvProps, tProps);
                }else{
                    UploadWithMemoryTable(memoryTableName, stmt, tProps, cvProps);
                }
            }
            catch (Ad e){
                exTable = e;
            }
            
            b3 = exTable != null;
            if (b3){
                throw exTable;
            }
        }
        
		/// Uploads the data in bound batches and returns the number of inserted rows.
		private int UploadWithBinding(XoI stmt,Fs rw,VBG<string, string> cvProps,VBG<string, string> tProps){
			// The statement is formatted once and stored under "sqltext"; each batch below only
			// replaces "binding".
			XLC formatter = new GLE();
			formatter.jv(GLU.cyf);
			string psql = formatter.jI(stmt);
			
			base.V.nT("sqltext", IF.Ug(psql, false));
			VBG<string, VCR> vs = new VBG<string, VCR>();
			int totalsize = 0;
			while(rw.Pc()){
				// totalsize grows by what AppendRowValues reports for each row: the growth of
				// every column buffer's F().
				totalsize += this.AppendRowValues(rw, tProps, cvProps, vs);
				
				// When the limitation of size of packet is exceeded, it must be executed.
				if (totalsize >= 20971520){
                    // Rows adding 7,000,000 each reach 21,000,000 on the third row, past 20971520,
                    // so a batch is sent and the buffers and count start over.
                    string value_json = BuildBindingJson(cvProps, vs);
					base.V.nT("binding", value_json);
					J.fY(new GjL(), base.V , this);
					vs.Clear();
					totalsize = 0;
				}
			}
			
			// Rows left below the limit are sent once after the loop; nothing is sent when no row
			// was read.
			if(totalsize > 0 ){
                string value_json = BuildBindingJson(cvProps, vs);
				base.V.nT("binding",value_json);
				J.fY(new GjL(), base.V , this);
			}
            // Every row in uploadedRows is counted, whichever batch produced it; rows where the
            // index lies beyond their length or the cell is null are skipped.
            int insRows = 0;
            if(uploadedRows!=null){
                for(int i=0;i<uploadedRows.I();i++){
                    VCG row = (VCG)uploadedRows.k(i);
                    int index = (int)columnIndexes.o("number of rows inserted");
                    if(index>=row.I() || row.k(index) == null){
                        continue;
                    }
                    insRows += IF.z(row.k(index).ToString(), 0);
                }
            }

			return insRows;

		}
        
		///
		/// Uploads the data through a memory table and returns the number of inserted rows.
		///
		private int UploadWithMemoryTable(string memoryTableName, XoI del,VBG<string, string> tProps,VBG<string, string> cvProps)
		{
			XLC formatter = new GLE();
			formatter.jv(GLU.cyf);
			// Here del's text is sent, and rows travel via the memory table named in
			// "_uploadmemorytablename" rather than a binding JSON.
			string psql = formatter.jI(del);
			base.V.nT("sqltext", IF.Ug(psql, false));

			XEA<string> columnValues = new XEA<string>();

			// prepare the parameters
			XpG<XpY> columns = del.dO();
			string[] types = new String[columns.o()];
			bool[] isArray = new bool[columns.o()];
			// rr stays null for columns without a tProps entry; a column is skipped only when
			// IF.Uq accepts rr, leaving its types slot null.
			for(int i=0; i < columns.o(); i++){
				string rr = null;
				string cname = ((Xoh)columns.b(i)).y();
				if(tProps.ContainsKey(cname)){
					rr = tProps.C(cname);
				}
				
				if(IF.Uq(rr)){
					continue;
				}

                columnValues.Add(rr);
                types[i] = cvProps.C(cname);
                isArray[i] = s(cvProps.C(cname));
			}
			
			// Each cvProps entry must match a column: if columnValues.WQ() gives 2 while
			// cvProps.j() gives 3, the upload is refused.
			if(columnValues.WQ() != cvProps.j()){
				throw new Ad("CoreException", "Missed the input parameters.");
			}

			base.V.nT("_uploadmemorytablename", memoryTableName);
			
			base.V.nT("_uploadtablename", del.j());
			
			// One "_uploadcolumntype" entry is written per column position, null slots included,
			// so positions line up with del's columns.
			for(int i=0; i < types.Length; i++){
				base.V.fT("_uploadcolumntype", types[i], i);
			}
            
            // start to copy data. 
			J.fY(new Gos(), base.V , this);
			
            // the row which uploads data in the end.
            int affectedRow = 0;
            // Counted as in UploadWithBinding, from uploadedRows and the "number of rows inserted"
            // position in columnIndexes.
            if(uploadedRows!=null){
                for(int i=0;i<uploadedRows.I();i++){
                    VCG row = (VCG)uploadedRows.k(i);
                    int index = (int)columnIndexes.o("number of rows inserted");
                    if(index>=row.I() || row.k(index) == null){
                        continue;
                    }
                    affectedRow += IF.z(row.k(index).ToString(), 0);
                        
                }
            }
            
			return affectedRow;
		}
		
        ///
        /// Executes the native SQL statement directly.
        ///
        private void ExecuteNative()
        {
            // The raw command text from base.k.o() is sent; the tree from base.k.a(), when
            // present, only supplies its I() items to t.
            XLm stmt = base.k.a();
            base.V.nT("sqltext", IF.Ug(base.k.o(), false));
            
            if(stmt != null){
                XpG<XdY> cols = stmt.I();
                t(base.V, cols);
            }

            J.fY(new GjL(), base.V , this);
        }
        
        /// Resolves the types of the parameters of the statement.
        private XoI ResolveParameters(XoI del, VBG<string,string> cvProps, VBG<string,string> tProps){
            // GoN gets del and tProps and visits sin through Xc; the loop below reads tProps after
            // this visit.
            GoN dd = new GoN(del, tProps);
            XjI sin = new XjI((XLm)del);
            sin.F().s(null);
            dd.Xc(sin);

            XpG<XpY> items = sin.a().dO();
            for(int i = 0; i < items.o(); i++){
                XpI vx = items.b((int)i).dJ();
                // Only XdY expressions whose o() name is a key in tProps get a type, computed by
                // GpY.v from the item, statement, tableMetas and the
                // "_persist_client_timestamp_mapping" option.
                if((vx == null) || !(vx is XdY)){
                    continue;
                }
                
                string cname = ((XdY)vx).o();
                if(!tProps.ContainsKey(cname)){
                    continue;
                }
                
                string result = GpY.v(items.b((int)i), sin.a(), this.tableMetas, base.V.HH("_persist_client_timestamp_mapping"));
                cvProps.cu(cname, result);
            }

            // The statement returned is the one wrapped in sin, which UploadRows formats and
            // sends.
            XoI ar = sin.F();
            return ar;
        }
        
        /// <summary>
        /// Writes one value per cvProps parameter that has a tProps column into that parameter's
        /// buffer in vs, creating buffers on first use, and returns the total growth of their F().
        /// Each value is written quoted after IF.Ug with a trailing comma, or as null with a comma;
        /// a row with 5 and no value writes "5", and null, into two buffers.
        /// </summary>
        private int AppendRowValues(Fs rw, VBG<string, string> tProps, VBG<string, string> cvProps, VBG<string, VCR> vs){
            int cc = 0;
            VCI kvs = cvProps.D();
            while(kvs.EK()){
                string colname = (string)kvs.EB();
                string ct = cvProps.C(colname);
                
                if(!(tProps.ContainsKey(colname))){
                    continue;
                }
                
                string colname2 = tProps.C(colname);
                int col = rw.cJ(colname2);
                
                string content = default(string);
                // Types that s accepts are parsed with AT.L and rendered by h; a string IF.Uq
                // accepts becomes null instead.
                if(s(ct)){
                    string str = rw.cd(col);
                    if(IF.Uq(str)){
                        content = null;
                    }
                    else{
                        AT mi = AT.L(str);
                        content = this.h(mi, ct);
                    }
                }else if(IF.Uj(ct, "binary")){
                    int dataread = 0;
                    Um sb = new Um();
                    byte[] bytes = new byte[1024];
                    while(true){
                        int read = rw.Z(col, bytes, 0, bytes.Length);
                        if(read <= 0){
                            break;
                        }
                        dataread += read;
                        byte[] chunk = new byte[read];
                        Array.Copy(bytes, chunk, read);
                        sb.U(chunk);
                        bytes = new byte[bytes.Length];
                    }
                    
                    // Each chunk holds only the bytes read, so sb holds exactly dataread bytes;
                    // the buffer is read in 1024-byte pieces until the read returns 0 or less.
                    content = IF.sp(IF.sj(sb.U(0, dataread), false), "ISO8859-1");
                }else{
                    content = rw.cd(col);
                }
                
                VCR bufferl = default(VCR);
                if(vs.ContainsKey(colname)){
                    bufferl = vs.C(colname);
                }else{
                    bufferl = new VCR();
                    vs.cu(colname, bufferl);
                }
                
                // The buffer's F() before writing is kept so only this value's growth is added to
                // cc.
                int totalsize = bufferl.F();
                if(content == null){
                    bufferl.AT("null,");
                }else{
                    bufferl.AT("\"").AT(IF.Ug(content, false)).AT("\"").AT(","); // to encoding the format
                }
                
                cc += bufferl.F() - totalsize;
            }
            
            return cc;
            
        }
                    
        private string BuildBindingJson(VBG<string, string> cvProps, VBG<string, VCR> vs){
            VCR value_json = new VCR();
            int size = cvProps.j();
            value_json.AT("{");
            for(int i=0; i < size ; i++){
                string k = "@" + (i + 1);
                string type = cvProps.C(k);
                VCR buffer = vs.C(k);
                // Every buffered value ends with a comma, the last included; buffer.I is called
                // with one less than buffer.F() before the text goes between the brackets.
                buffer.I(buffer.F()-1);
                value_json.AT("\"").AT(i + 1).AT("\"").AT(":").AT("{\"type\":").AT("\"").AT(type).AT("\"").AT(",").AT("\"value\"").AT(":[").AT(buffer.ToString()).AT("]}");
                if(((i + 1) < size)){
                    value_json.AT(",");
                }
            }
            value_json.AT("}");
            return value_json.ToString();
        }

        /// 
        /// Creates the temporarily table.
        /// 
        protected internal XLm I(Xjm bt, XLm del)
        {
            ms mtemp = null;
            string n2 = del.j();
            if(tableMetas.ContainsKey(n2.ToLower())){
                mtemp = tableMetas.C(n2.ToLower()); // to work table
            }
            
            XpW create = new XpW((pU)new GLL());
            create.JW(bt);
            
            XpG<XpY> columns = del.dO();
            XpG<XpB> tcs = new XpG<XpB>();
            for(int i=0; i < columns.o(); i++){
                XpY mf = columns.b(i);
                XWA mcl = mtemp.w(mf.k(), mf.h());
                if(mcl == null){
                    continue;
                }
                
                XpB tcl = new XpB();
                tcl.brb = mcl.k();
                tcl.bra = "" + mcl.h();
                tcl.L = mf.k();
                tcl.a = "" + mcl.w();
                tcl.q = XhF.L(mcl.o());
                tcl.brc = IF.Uf(mcl.z());
                tcs.Add(tcl);
            }
            
            create.N(tcs);

            XLm ar = create;
            return ar;
        }
        
        /// 
        /// Builds the statement which merges the temporary table into the target table.
        /// 
        private XLm BuildTemporaryMerge(Xjm temporarilyTable, XoI del){
            Xjm deltbl = del.WZ();
            XpG<XpY> deletecols = del.dO();
            XpG<XpY> onConditions = new XpG<XpY>();
            XpG<XpY> prepareConditions = new XpG<XpY>();
            
            ms ms = this.tableMetas.C(deltbl.b().ToLower());
            for(int i=0;i< deletecols.o();i++){
                XpY fm = deletecols.b(i);
                if((fm is Xoh) == false){
                    continue;
                }

                if(ms.Um(fm.k())){
                    prepareConditions.Add(fm);
                }else{
                    onConditions.Add(fm);
                }
            }
            
            Xoh teb =  (Xoh) prepareConditions.b(0);
            // The target is recreated under the alias "Target" so conditions can name it apart
            // from the temporary table.
            Xjm ttb = new Xjm(deltbl.p(), deltbl.I(), deltbl.b(), "Target", deltbl.j(), deltbl.N(), deltbl.h(), deltbl.t(), deltbl.Ep(), deltbl.EI());
            
            Xpp joinOn = new Xpd((XpI) new Xoh(ttb, teb.k()), XNs.Equal, (XpI) new Xoh(temporarilyTable, teb.k()));
            for(int i = 1; i < prepareConditions.o(); i++){
                Xoh tec = (Xoh) prepareConditions.b(i);
                joinOn = new Xpo(joinOn, Xod.And, new Xpd((XpI) new Xoh(ttb, tec.k()), XNs.Equal, (XpI) new Xoh(temporarilyTable, tec.k())));
            }
            
            XpG<XpY> joinOnConds = new XpG<XpY>();
            XpG<XpY> selectFroms = new XpG<XpY>();
            for(int i = 0;i < onConditions.o(); i++){
                XpY mf = onConditions.b(i);
				XpY toph =  new Xoh(ttb, mf.k(), (XpI) new Xoh(temporarilyTable, mf.k()));
                joinOnConds.Add(toph);
                selectFroms.Add(toph);
            }
            
            for(int i = 0;i < prepareConditions.o();i++){
                XpY mf = prepareConditions.b(i);
                XpY toph =  new Xoh(ttb, mf.k(), (XpI) new Xoh(temporarilyTable, mf.k()));
                selectFroms.Add(toph);
            }
            
            XpG<XoT> joins = new XpG<XoT>();
            joins.Add(new Xom(selectFroms));
            joins.Add(new XoC(joinOnConds));
            
            Xos delwt = new Xos((pU)null);
            delwt.JW(ttb);
            delwt.U(temporarilyTable);
            delwt.g(joinOn);
            delwt.e(joins);
            
            XLm ar = delwt;
            return ar;
        }
        
        /// 
        /// Just for merge insertion.
        /// 
        private XLm BuildMergeStatement(XoI del){
            Xjm delt = del.WZ();
            XpG<XpY> deletecols = del.dO();
            XpG<XpY> onConditions = new XpG<XpY>();
            XpG<XpY> insertColumns = new XpG<XpY>();
            XpG<XpY> prepareConditions = new XpG<XpY>();
            
            for(int i=0;i< deletecols.o();i++){
                XpY fm = deletecols.b((int)i);
                Xjm cltable = fm.dn();
                // A column without its own table falls back to the statement's target.
                if(cltable == null){
                    cltable = delt;
                }
                if((fm is Xoh) == false){
                    continue;
                }
                
                string stable = cltable.b().ToLower();
                if(!this.tableMetas.ContainsKey(stable)){
                    continue; 
                }

                ms c = this.tableMetas.C(stable);
                XdY vx = null;
                if(fm.dW()){
                    vx = new XdY((String) fm.dJ().dT());
                }
                if(c.Um(fm.k())){
                    prepareConditions.Add(fm);
                }else{
                    if(vx!=null){
                        onConditions.Add(new Xoh(fm.dn(),fm.k(), (XpI) vx));
                    }else{
                        onConditions.Add(fm);
                    }
                }
                if(vx!=null){
                    insertColumns.Add(new Xoh(fm.dn(),fm.k(), (XpI) vx));
                }else{
                    insertColumns.Add(fm);
                }
            }

            XpG<XpY> vst = new XpG<XpY>();
            for(int i = 0; i < prepareConditions.o(); i++){
                XpY fma = prepareConditions.b(i);
                // Key values are read through dJ().dT() without the dW() check used above, so each
                // key column needs a value.
                vst.Add( new XpQ(fma.k(), new XdY((String) fma.dJ().dT())));
            }
            Xjj valueTable = new Xjj(vst, (Xpp)null, (Xpp)null, (XpG<Xjh>)null, (XpG<XpI>)null, false, (Xjm)null, (XpG<XdY>)null, false, (XpI)null, (XpI)null, false, (pU)null);
            
            Xjm valueT = new Xjm((XjL) valueTable, "Source");

            Xjm cTarget = new Xjm(delt.p(), delt.I(), delt.b(), "Target", delt.j(), delt.N(), delt.h(), delt.t(), delt.Ep(), delt.EI());
            // b(0) needs a key column; ExecuteDelete throws earlier if C rejects the statement.
            Xoh mfs =  (Xoh) prepareConditions.b(0);
            Xpp xBinaryOp = new Xpd((XpI) new Xoh(cTarget, mfs.k()), XNs.Equal, (XpI) new Xoh(valueT, mfs.k()));
            for(int i = 1; i < prepareConditions.o(); i++){
                Xoh mfss = (Xoh) prepareConditions.b(i);
                xBinaryOp = new Xpo(xBinaryOp, Xod.And, new Xpd((XpI)new Xoh(cTarget, mfss.k()), XNs.Equal, (XpI) new Xoh(valueT, mfss.k())));
            }
            
            XpG<XoT> vsj = new XpG<XoT>();
            vsj.Add(new Xom(insertColumns));
            vsj.Add(new XoC(onConditions));
            
            Xos hr = new Xos((pU)null);
            hr.JW(cTarget);
            hr.U(valueT);
            hr.g(xBinaryOp);
            hr.e(vsj);
            
            XLm delwt = hr;
            return delwt;
        }
    }
}
