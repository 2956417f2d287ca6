/*
 * Runs a read against the HBase REST service and pushes the results. gZ picks the URL: a given url
 * input, a single-row URL built from tablename, row_key and optional column and timestamp, or a
 * new scanner location from p for scans or when no row key is given. The reply is pushed raw as
 * responsedata or parsed: scans go through PushScanPage, one output row per cell, other reads
 * through s, one row per HBase row. Schema inputs, gathered first into q and dmt, decide encodings
 * and output names.
 */
using System;
namespace fendavel {
internal class RBi : RBv, xM {
	/// <summary>
	/// Source field to schema encoding; a base64 entry makes s and PushScanPage encode the raw cell
	/// bytes with vE.CF.
	/// </summary>
	protected internal kJB<string,string> q;
	protected internal string Q;
	/// <summary>
	/// True unless the single-row URL was built, in which case s omits the url field.
	/// </summary>
	protected internal bool y;
	public string Fy(){
		string result="";return result;
	}
	public void gZ(RRY script){
		this.n(script);
		bool parseResponse=vE.Ij(script.IF("ParseResponse"),true);
		string responseJson=vE.IM(script.IF("ResponseJSON"),"");
		int pageSize=vE.Ih(script.IF("pagesize"),10000);
		int pushCount=vE.Ih(script.IF("pushCount"),0);
		int scannerLimit=vE.Ih(script.IF("scannerLimit"),0);
		q=new kJB<string,string>();
		bool flag;
		int index;
		// Schema columns other than rowkey seed q and dmt so their source fields keep the schema
		// names.
		for (index=0;index < l.Ig("SchemaColumnName");index++){
			string columnName=l.Jb("SchemaColumnName",index);
			flag=columnName.ToLower().Equals(RBv.q);
			if (!flag){
				string sourceField=l.Jb("SchemaColumnSourceField",index);
				q.B(sourceField,l.Jb("SchemaEncoding",index));
				dmt.k(sourceField,columnName);
			}
		}
		y=true;
		Q=vE.IM(script.IF("url"),"");
		flag= !(vE.DZ(Q));
		if (!flag){
			flag=vE.IV(script.IF("operation"),"scan") || vE.DZ(script.IF("row_key"));
			if (!flag){
				RoB.f("TableName",script);
				Q=RBv.Y(script.QM()) + vE.CS(script.IF("tablename")) + "/" + vE.CS(script.IF("row_key"));
				flag=vE.DZ(script.IF("column"));
				if (!flag){
					Q=Q + "/" + script.IF("column");
				}
				flag=vE.DZ(script.IF("timestamp"));
				if (!flag){
					Q=Q + "/" + script.IF("timestamp");
				}
				y=false;
			}
			else {
				Q=p(script);
			}
		}
		string url=Q + "?n=" + pageSize;
		RZ request=new RZ(script.QM(),F);
		request.FZ(true);
		request.YW(url);
		request.O("application/x-protobuf");
		request.HO(true);
		C=new Rf(request);
		byte[] data=null;
		try {
			RD reader=new RD();
			data=reader.T(C,"get");
			R(data);
		}
		catch (WY ex){
			throw new WY("ApacheHBaseOpsReceiveData",ex.w(),ex);
		}
		finally {
			// On a 204 reply C.e() is tried, the same call RBp makes for DELETE, and its failure
			// is ignored so C.B() still runs.
			flag= !(C.f() == 204);
			if (!flag){
				try {
					C.e();
				}
				catch (Exception){
				}
			}
			C.B();
		}
		flag=dmr == null;
		if (!flag){
			throw dmr;
		}
		flag=parseResponse;
		if (!flag){
			// With parsing off, the body is pushed as UTF-8 text, or ResponseJSON when nothing was
			// read.
			script.JV("responsedata",data == null ? responseJson : System.Text.Encoding.UTF8.GetString(data));
			script.Qg();
		}
		else {
			try {
				flag=data == null;
				if (!flag){
					flag= !(vE.IV(script.IF("operation"),"scan"));
					if (!flag){
						PushScanPage(RDa.O().O(data),pageSize,pushCount,scannerLimit);
					}
					else {
						s(RDa.O().O(data));
					}
				}
			}
			catch (Exception ex){
				throw new WY("ApacheHBaseOpsReceiveData",ex.Message);
			}
		}
	}
	/// <summary>
	/// g holds lower-cased names already handed out, dmt maps source columns to output names, and o
	/// records each column's encoding.
	/// </summary>
	protected internal Rhv g=new Rhv(),dmt=new Rhv(),o=new Rhv();
	public void s(RDa rows){
		string encoding=vE.IM(l.IF("ColumnEncoding"),"None");
		bool exposeTimestamp=vE.Ij(l.IF("ExposeColumnTimestamp"),false);
		RGt row=l.QN();
		row.IZ(true);
		int rowCount=rows.H().Count;
		bool flag;
		for (int rowIndex=0;rowIndex < rowCount;rowIndex++){
			row.Ib("*");
			row.cr(RBv.q,rows.H()[rowIndex].n().f());
			string previous="";
			for (int cellIndex=0;cellIndex < rows.H()[rowIndex].k().Count;cellIndex++){
				string column=rows.H()[rowIndex].k()[cellIndex].k().f();
				flag= !(vE.IV(encoding,"None"));
				if (!flag){
					RBJ cell=rows.H()[rowIndex].k()[cellIndex].U();
					this.o.k(column,"UTF8");
				}
				else {
					this.o.k(column,encoding);
				}
				// Consecutive cells of one column, such as several versions, keep only the first.
				flag=!(column.Equals(previous));
				if (!flag){
					continue;
				}
				previous=column;
				string name=column;
				string value="";
				flag= !dmt.ContainsKey(column);
				if (!flag){
					name=(string)dmt.R(column);
				}
				else {
					string lowerName=column.ToLower();
					flag= !g.ContainsKey(lowerName);
					if (!flag){
						// Lower-cased clashes get a numeric suffix: after Cf:Name takes cf:name, a
						// later cf:name cell becomes cf:name_1, remembered in dmt for later rows.
						int suffix=0;
						do {
							suffix++;
							lowerName=column.ToLower() + "_" + suffix;
						}
						while (g.ContainsKey(lowerName));
						dmt.k(column,column + "_" + suffix);
						name=column + "_" + suffix;
					}
					else {
						dmt.k(column,column);
					}
					g.k(lowerName,"");
				}
				flag= !(vE.IM(q.w(column),"").ToLower().Equals("base64"));
				if (!flag){
					value=vE.CF(rows.H()[rowIndex].k()[cellIndex].U().Y());
				}
				else {
					value=rows.H()[rowIndex].k()[cellIndex].U().f();
				}
				row.cr(name.ToLower(),value);
				flag= !(exposeTimestamp);
				if (!flag){
					string timestampColumn=name.ToLower() + RBv.G;
					long timestamp=rows.H()[rowIndex].k()[cellIndex].e();
					row.cr(timestampColumn,timestamp + "");
				}
			}
			flag= !(y);
			if (!flag){
				// Except for built single-row URLs, each row records in url the address it was
				// read from.
				row.cr("url",Q);
			}
			vE.NP(row,l.QN(),false);
			l.Qg();
		}
	}
	private void PushScanPage(RDa rows,int pageSize,int pushCount,int scannerLimit){
		RGt row=l.QN();
		row.IZ(true);
		int rowCount=rows.H().Count;
		Rhx buffer=new Rhx();
		for (int rowIndex=0;rowIndex < rowCount;rowIndex++){
			int cellCount=rows.H()[rowIndex].k().Count;
			// Stops once the running total passes scannerLimit: pageSize 10000, pushCount 1 and
			// limit 10005 end at rowIndex 5, after 10005 rows overall.
			bool flag= !(scannerLimit > 0 && rowIndex + pageSize * pushCount > scannerLimit - 1);
			if (!flag){
				return;
			}
			for (int cellIndex=0;cellIndex < cellCount;cellIndex++){
				string column=rows.H()[rowIndex].k()[cellIndex].k().f();
				long timestamp=rows.H()[rowIndex].k()[cellIndex].e();
				string value="";
				flag= !(vE.IM(q.w(column),"").ToLower().Equals("base64"));
				if (!flag){
					value=vE.CF(rows.H()[rowIndex].k()[cellIndex].U().Y());
				}
				else {
					value=rows.H()[rowIndex].k()[cellIndex].U().f();
				}
				buffer.p(0);
				string cellText=FormatCell(buffer,column,timestamp,value);
				row.cr("ROW",rows.H()[rowIndex].n().f());
				row.cr("COLUMN+CELL",cellText);
				// On the last cell of a full page, a URv page provider receives the text
				// Q|pushCount|scannerLimit.
				flag= !(rowIndex == pageSize - 1 && cellIndex == cellCount - 1);
				if (!flag){
					URM provider=(URM)l.IA("pageprovider");
					flag= !(provider is URv);
					if (!flag){
						URv pager=(URv)provider;
						pager.MA(Q + "|" + pushCount + "|" + scannerLimit);
					}
				}
				l.Qg();
			}
		}
	}
	/// <summary>
	/// Produces text like column=cf:a, timestamp=5, value=x in the shared buffer.
	/// </summary>
	private string FormatCell(Rhx buffer,string column,long timestamp,string value){
		buffer.So("column=").So(column).So(", ").So("timestamp=").So(timestamp).So(", ").So("value=").So(value);
		string result=buffer.ToString();
		return result;
	}
}
}
