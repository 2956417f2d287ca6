/*
 * Implements the operations for spreadsheet tables: updating, appending and deleting rows, listing
 * tables and columns, building select requests and testing a connection. Each class takes a
 * context in DD, stores it in the inherited field t, builds an input record through keV.d and the
 * inherited r, and starts a lower-level handler through yM or RT. Classes that pass themselves as
 * the handler receive each result in Rf, and they write output rows as Rv calls followed by KP.
 * ExecuteOperation chooses between a single-row path fed by the parsed statement and a batch path
 * fed by rows from a store, and it records per-row outcomes back into that store.
 */
using System;
using System.Collections;
using mirorel.csp.inet;
using mirorel.mime;
using CB;
using KF;
using aM;
using LA;
using or;
using uv;
using sF;
using Sp;
using oH;
using Op;
using mirorel;
using mirorel.csp;
using gr;
using WN;
using nnsrsb;
using lC;
using LC;
using rsbg;
using RsbgHandler;
using rsbg.modules;
using nnsrsbg;
using RsbgGenerator;
using rsbg.modules.csp;

namespace rxo200P{
	//class name ExecuteOperation
	internal class ExecuteOperation : WAg, qL, XU	{
		/// <summary>
		/// Filled through Rf by the handler started in RunSingleOperation or RunBatchOperation;
		/// only the first entry is read.
		/// </summary>
		private ArrayList results=new ArrayList();
		
		
		private string operation=null;
		/// <summary>
		/// Throws when operation is missing or empty. The batch path runs only when dkp exists and
		/// Mc.Cn accepts its statement. Either path finishes before the optional close, so the file
		/// is closed after the operation.
		/// </summary>
		public void DD(iVj context) {
			operation=context.Lu("operation");
			if(operation == null   || operation.Length<=0 ) throw WqA.X("ExecuteOperationException","The operation to execute was not specified.",new object[0]);
			t=context;
			iBq input=keV.d();
			r(input);
			if(dkp!=null && Mc.Cn(dkp.V())){
				RunBatchOperation(t,operation,input);
			}else{
				RunSingleOperation(t,operation,input);
			}
			// CloseFile is read through LF.Cf with false as its fallback.
			bool closeFile=LF.Cf(input.bP("CloseFile"),false);
			if(closeFile) {
				t.yM(new WqV(),input,new ExecuteOperation.CloseFileHandler());
			}
		}
		
		public string Dx()	{
			string description=""; return description;
		}
		internal sealed class CloseFileHandler:XU	{
			/// <summary>
			/// Keeps whether the close handler's success value equals TRUE as compared by LF.CY.
			/// </summary>
			public void Rf(iBq item) {
				string success=item.bP("success");
				this.succeeded=LF.CY("TRUE",success);
				return;
			}
			private bool succeeded=false;
		}

		private void CopyRequestInputs(iBq target) {
			iBq inputs=t.Ky();
			string[] names=inputs.KM();
			for(int index=0; index<names.Length; index++){
				if(iPV.n(names[index],"table"))				{
					continue;
				} else if(iPV.n(names[index],"@x-http-method"))				{
					continue;
				} else if(iPV.n(names[index],"operation"))				{
					continue;
				} else if(iPV.n(names[index],WAg.h))				{
					target.PN(WAg.h,inputs.bP(names[index]));
				} else if(iPV.n(names[index],"rows@next"))				{
					target.PN("rows@next",inputs.bP(names[index]));
				}
			}
		}

		/// <summary>
		/// Called back by the handlers that receive this as their receiver; items are kept in
		/// arrival order.
		/// </summary>
		public void Rf(iBq item) {
			results.Add(item);
			return;
		}
		/// <summary>
		/// Writes one cell#, dataType# and value# group for each statement value that has a
		/// matching column for which Uh() is false; other values are dropped. A null value is
		/// written as WHX.b. Any failure is rethrown as HB with the original exception inside it.
		/// </summary>
		private void AddCellValues(iBq target) {
			try {
				kLB statement=dkp.V();
				kVV table=statement.Ev();
				qj columns=Mc.h(Q,table.n(),table.F(),table.h());
				kLU<ksF> values=statement.Eu();
				bool useInternalNames=WRL.H.B(kPM.ba);
				kLd<ksF> iterator=values.l();
				try {
					while(iterator.MoveNext()){
						ksF value=iterator.get_Current();
						string name=value.Y();
						kPO column=columns.k(name);
						// With the ba flag on, the column's internal name replaces the name taken
						// from the statement.
						if(useInternalNames && column!=null) {
							name=column.Ea("internalcolumnname");
						}
						if(column!=null && !column.Uh())
						{
							string text=null;
							if(!value.qD()) {
								text=value.t().r((string)null);
							}
							int dataType=column.n();
							target.PN("cell#",name);
							target.PN("dataType#",dataType.ToString());
							target.PN("value#",text==null?WHX.b.ToString():text.ToString());
						}
					}
				}
				finally
				{
					if(iterator!=null) {
						((IDisposable)iterator).Dispose();
					}
				}
				// The row id, if the statement's ET part carries one under WAg.h, is added after
				// all cells.
				kLZ rowId=Mc.F(statement.ET(),WAg.h,false);
				if(rowId!=null) {
					target.PN(WAg.h,rowId.qH().r((string)null));
				}
			}
			catch(Exception ex)
			{
				throw new HB("ExcelException","The retrieving columns operation failed.",ex);
			}
			return;
		}
		/// <summary>
		/// Pairs each statement value with the first column of the same name, as compared by LF.CY,
		/// that Uh() does not exclude, and writes cell#, columnname# and dataType#; a value with no
		/// match adds nothing. A null column list ends the method with no entries.
		/// </summary>
		private void AddColumnInfo(iBq target,kyN source) {
			try {
				kLU<ksF> values=source.V().Eu();
				kPO[] columns=Mc.e(Q,source.V().h());
				bool useInternalNames=WRL.H.B(kPM.ba);
				if(columns==null) {
					return;
				}
				for(int valueIndex=0; valueIndex<values.A(); valueIndex++){
					ksF value=values.W(valueIndex);
					for(int columnIndex=0; columnIndex<columns.Length; columnIndex++){
						kPO column=columns[columnIndex];
						if(LF.CY(value.Y(),column.A()) && !column.Uh())
						{
							string cell=null;
							if(useInternalNames) {
								cell=column.Ea("internalcolumnname");
							}
							// An empty internal name, or the ba flag being off, falls back to the
							// column name.
							if(LF.Sk(cell)) {
								cell=column.A();
							}
							target.PN("cell#",cell);
							target.PN("columnname#",column.A());
							int dataType=column.n();
							target.PN("dataType#",dataType.ToString());
							break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				throw new HB("ExcelException","The retrieving columns operation failed.",ex);
			}
			return;
		}
		/// <summary>
		/// Writes one value attribute per row: row 0 uses value, row 1 value1, row 2 value2, and
		/// each holds one entry per columnname entry in target, in that order. A column missing
		/// from a row gives an empty string. It relies on the columnname count, so it is called
		/// after AddColumnInfo.
		/// </summary>
		private void AddRowValues(iBq target,iBq[] rows) {
			if(rows!=null) {
				int columnCount=target.bG("columnname");
				for(int row=0; row<rows.Length; row++){
					string valueAttr="value" + (row==0?"":row.ToString());
					for(int column=0; column<columnCount; column++){
						string columnName=target.PK("columnname",column);
						string value=rows[row].bP(columnName);
						target.yi(valueAttr,value==null?"":value,column);
					}
					// RowId# and RowValueAttr# tie each row's id to the attribute that holds its
					// values.
					target.PN("RowId#",rows[row].bP(WAg.h));
					target.PN("RowValueAttr#",valueAttr);
				}
			}
			return;
		}
		/// <summary>
		/// Copies the paging inputs, adds cell data from the statement, and sends it to the handler
		/// chosen by operation name; names other than UpdateRow, AppendRow and DeleteRow throw.
		/// </summary>
		private void RunSingleOperation(iVj context,string name,iBq input) {
			CopyRequestInputs(input);
			if(iPV.n(name,"UpdateRow")==true)			{
				this.AddCellValues(input);
				context.yM(new WgX(),input,this);
			} else if(iPV.n(name,"AppendRow")==true)			{
				this.AddCellValues(input);
				context.yM(new WgL(),input,this);
			} else if(iPV.n(name,"DeleteRow")==true)			{
				this.AddCellValues(input);
				input.PN("count","1");
				context.yM(new WqB(),input,this);
			}else{
				throw WqA.X("ExcecuteOperationException","The operation [{0}] is not supported.",new Object[]{name});
			}
			// @affectedrows is 1 whenever any result arrived, however many, and 0 otherwise; the
			// first result's row id is then written as a second output row.
			context.Rv("@affectedrows", results.Count<1?"0":"1");
			context.KP();
			if(results.Count>0) {
				context.Rv(WAg.h,((iBq)results[0]).bP(WAg.h));
				context.KP();
			}
		}
		/// <summary>
		/// Reads the pending rows for the statement's table from the store Q.ay(); when there are
		/// none, nothing is sent and nothing is recorded.
		/// </summary>
		private void RunBatchOperation(iVj context,string name,iBq input) {
			string tableName=Mc.Cf(dkp.V());
			Ty store=Q.ay();
			iBq[] rows;
			try {
				rows=store.aS(tableName);
			}				catch(Exception ex)
			{
				throw new HB("ExecuteOperation",LF.jQ(ex));
			}
			if(rows!=null && rows.Length>0    ) {
				if(iPV.n(name,"UpdateRow")==true)				{
					this.AddColumnInfo(input,dkp);
					this.AddRowValues(input,rows);
					context.yM(new WgX(),input,this);
				} else if(iPV.n(name,"AppendRow")==true)				{
					this.AddColumnInfo(input,dkp);
					this.AddRowValues(input,rows);
					context.yM(new WgL(),input,this);
				} else if(iPV.n(name,"DeleteRow")==true)				{
					// A delete sends every row id in one request, while count stays 1.
					input.PN("count","1");
					for(int rowIndex=0; rowIndex<rows.Length; rowIndex++){
						input.PN("RowId#",rows[rowIndex].bP(WAg.h));
					}
					context.yM(new WqB(),input,this);
				}else{
					throw WqA.X("ExcecuteOperationException","The operation [{0}] is not supported.",new Object[]{name});
				}
				try {
					// Runs after the handler has returned and before the per-row result records
					// are written.
					store.Dw(null);
				}				catch(Exception ex)
				{
					throw new HB("",iRg.r(ex));
				}
				// Column order of each LastResultInfo record; the values added below follow the
				// same six positions.
				iPF fields=new iPF();
				int position=0;
				fields.t("Success",position++);
				fields.t("ErrorStatusCode",position++);
				fields.t("ErrorMessage",position++);
				fields.t("ErrorDescription",position++);
				fields.t(WAg.h,position++);
				fields.t("AffectedRows",position++);
				iTg affectedIds=new iTg();
				// Ids reported by the first result mark the rows that succeeded.
				if(results.Count>0) {
					iBq result=(iBq)results[0];
					int idCount=result.bG(WAg.h);
					for(int idIndex=0; idIndex<idCount; idIndex++){
						affectedIds.Add(result.PK(WAg.h,idIndex));
					}
				}
				for(int rowIndex=0; rowIndex<rows.Length; rowIndex++){
					iBq row=rows[rowIndex];
					iBq info=keV.d();
					info.bM(true);
					iTg values=new iTg();
					string rowId=row.bP(WAg.h);
					// Appends count as successful for every row. For other operations a row
					// succeeds only if its id came back, so with ids 3 and 5 returned, rows 3, 4
					// and 5 get True, False and True.
					if(iPV.n(name,"AppendRow")) {
						values.Add("true");
					} else {
						values.Add(affectedIds.Contains(rowId).ToString());
					}
					// The three error fields stay empty and AffectedRows is 1 for every row.
					values.Add("");
					values.Add("");
					values.Add("");
					values.Add(rowId);
					values.Add("1");
					info.bL(fields);
					info.bb(values);
					try {
						store.J("LastResultInfo",info);
					}					catch(Exception ex)
					{
						throw new HB("",iRg.r(ex));
					}
				}
			}
			return;
		}
	}
	
	
	//class name ListColumns
	internal class ListColumns : WAg, qL, XU	{
		
		
		
		public string Dx()	{
			string description=""; return description;
		}
		/// <summary>
		/// Asks the generator's reader for the header only, with at most one row, so Rf closes one
		/// output row per item returned; the catalog and schema names are set after the reader
		/// finishes.
		/// </summary>
		public void DD (iVj context)
		{
			t=context;
			iBq input=keV.d();
			r(input);
			input.PN("HeaderOnly","true");
			input.PN("limit","1");
			WAR generator=L.r();
			qL reader=generator.uf();
			
			((iVB)t).yM(reader,input,this);
			t.Rv("BaseCatalogName",Q.yP());
			t.Rv("BaseSchemaName",Q.yG());
			
		}
		public void Rf (iBq item)
		{
			t.KP();
		}
	}
	
	//class name ListTables
	internal class ListTables : WAg, qL, XU	{
		
		
		public string Dx()	{
			string description=""; return description;
		}
		/// <summary>
		/// Returns without output when Mc.Cp rejects the context. An optional TableName is passed
		/// on as a filter. After Wgs has reported its sheets through Rf, any DefineTableName
		/// entries it left in input are listed as additional tables.
		/// </summary>
		public void DD (iVj context)
		{
			if(!Mc.Cp(context)) {
				return;
			}
			t=context;
			iBq input=keV.d();
			r(input);
			string tableName=t.Lu("TableName");
			if(!LF.Sk(tableName)) {
				input.PN("TableName",tableName);
			}
			input.PN("includecustomnames","true");
			((iVB) t).yM(new rxo200P.Wgs(),input, this);
			int definedCount=input.bG("DefineTableName");
			for(int index=0; index<definedCount; index++){
				string definedName=input.PK("DefineTableName",index);
				t.Rv("tablename", definedName);
				t.Rv("TableType","TABLE");
				t.Rv("description","Retrieve data from the \"" + definedName + "\" defined table.");
				t.KP();
			}
			t.Rv("BaseCatalogName",Q.yP());
			t.Rv("BaseSchemaName",Q.yG());
			return;
		}
		/// <summary>
		/// An empty value marks a plain sheet; otherwise value holds the named range shown in the
		/// description.
		/// </summary>
		public void Rf(iBq item) {
			string sheet=item.bP("sheet");
			item.PN("tablename",sheet);
			item.PN("TableType","TABLE");
			item.PN("ishidden",LF.Cf(item.bP("ishidden"),false).ToString());
			string range=item.bP("value");
			if(LF.Sk(range))			{
				t.Rv("description", "Retrieve data from the \"" + sheet + "\" sheet. ");
			} else {
				t.Rv("description", "Retrieve data from the \"" + sheet + "\" named range. The range is \"" + range + "\"");
			}
			t.KP();
			return;
		}
	}
	
	//class name Select
	internal class Select : WAg, qL 	{
		/// <summary>
		/// Builds the request from the paging inputs, an empty query and the column mappings, then
		/// hands it to the generator's vz through RT rather than yM, with no receiver for results.
		/// </summary>
		public void DD (iVj context)
		{
			t=context;
			iBq input=keV.d();
			base.r(input);
			CopyPagingInputs(input);
			input.PN("query", "");
			WAR generator=L.r();
			AddColumnMappings(input);
			context.RT(generator.vz(),input);
		}
		
		
		
		public string Dx()	{
			string description=""; return description;
		}
		private void CopyPagingInputs(iBq target) {
			iBq inputs=t.Ky();
			string[] names=inputs.KM();
			for(int index=0; index<names.Length; index++){
				if(LF.CY(names[index], WAg.h)	)				{
					target.PN(WAg.h,inputs.bP(names[index]));
				} else if(LF.CY(names[index], "rows@next")	)				{
					target.PN("rows@next",inputs.bP(names[index]));
				}
			}
		}


		/// <summary>
		/// The table comes from Table, falling back to TableName; with neither, no mappings are
		/// added. Columns whose internal name is WAg.h are left out, and the rest are joined with
		/// ';' only between items: internal names A and B give "A;B".
		/// </summary>
		private void AddColumnMappings(iBq target)	{
			string tableName=t.Lu("Table");
			if(LF.Sk(tableName)) {
				tableName=t.Lu("TableName");
			}
			if(LF.Sk(tableName)==false)			{
				iPT rtfColumns=new iPT();
				iPT rtfMappings=new iPT();
				iPT internalColumns=new iPT();
				iPT columnTypes=new iPT();
				kLU<ksF> values=dkp.o().Eu();
				kPO[] columns=Mc.e(Q,tableName);
				if(columns==null) {
					return;
				}
				int columnCount=columns.Length;
				for(int columnIndex=0; columnIndex<columnCount; columnIndex++){
					if(LF.CY(WAg.h,columns[columnIndex].Ea("internalcolumnname"))) {
						continue;
					}
					if(internalColumns.r()>0)					{
						internalColumns.bz(";");
						columnTypes.bz(";");
					}
					internalColumns.bz(columns[columnIndex].Ea("internalcolumnname"));
					columnTypes.bz(ZP.l(columns[columnIndex].n()));
				}
				target.PN("internalcolumns",internalColumns.ToString());
				target.PN("columntypes",columnTypes.ToString());
				// Only function calls are checked. An RTF call with a single column argument that
				// maps to an internal name is recorded, with a ';' after each entry, and any other
				// call throws HB.
				for(int valueIndex=0; valueIndex<values.A(); valueIndex++){
					ksF value=values.W(valueIndex);
					if((object)value is ksA) {
						ksA call=(ksA)value;
						if(LF.CY(value.Y(),"RTF")	)						{
							kLU<kLZ> arguments=call.d();
							String mappedColumn=null;
							if(arguments.A()==1 && arguments.W(0) is ksU) {
								string sourceColumn=((ksU)arguments.W(0)).Y();
								for(int index=0; index<columns.Length; index++){
									if(columns[index].A().Equals(sourceColumn)    )									{
										mappedColumn=columns[index].Ea("internalcolumnname");
										break ;
									}
								}
								if(LF.Sk(sourceColumn)==false && LF.Sk(mappedColumn)==false) {
									rtfColumns.bz(mappedColumn).bz(";");
									rtfMappings.bz(((ksF)call).e()).bz(";");
									continue ;
								}
							}
						}
						throw new HB("ExcelException","The '" + call.Y() + "' is not supported.");
					}
				}
				if(rtfColumns.r()>0) {
					target.PN("RTFColumns",rtfColumns.ToString());
					target.PN("RTFMappingColumns",rtfMappings.ToString());
				}
			}
			return;
		}
	}
	
	//class name TestConnection
	internal class TestConnection : WAg, qL	{
		/// <summary>
		/// Copies all request inputs, asks Wgs for the table list using the connectionobject of the
		/// language service's _connection record, and writes success=true if that call returns.
		/// Failures of the Wgs call or of writing the output become a Test connection failed error;
		/// failures in the lookups before the try are not wrapped.
		/// </summary>
		public void DD(iVj context) {
			t=context;
			iBq input=keV.F(context.Ky());
			input.PN("operation","GetTables");
			iyk languageService=(iyk)context.Lz("language.service");
			iBq connection=languageService.LH("_connection");
			input.PN("connectionobject",connection.bP("connectionobject"));
			r(input);
			try {
				context.yM(new Wgs(),input,null);
				context.Rv("success","true");
				context.KP();
			}			catch(Exception ex)
			{
				throw WqA.X("ExecuteOperationException","Test connection failed: {0}",new object[]{iRg.r(ex)});
			}
			return;
		}
		
		
		public string Dx()	{
			string description=""; return description;
		}
	}
}
