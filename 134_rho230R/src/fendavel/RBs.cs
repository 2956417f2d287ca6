/*
 * Discovers a table's columns by scanning it and pushes one schema row per column. gZ opens a
 * scanner through p, then reads pages from its location until an empty reply or the row-scan depth
 * is reached. CollectColumns records each column's output name, encoding and type in the fields,
 * and R from RBv turns them into schema rows.
 */
using System;
namespace fendavel {
internal class RBs : RBv, xM {
	private Rhv lowerNames=new Rhv(),columnNames=new Rhv(),columnEncodings=new Rhv();
	private int scannedRows=0;
	/// <summary>
	/// Cleared by an empty page or by reaching rowscandepth, ending the read loop in gZ.
	/// </summary>
	private bool hasMore=true;
	private ft columnTypes;
	public string Fy(){
		string result="";return result;
	}
	public void gZ(RRY script){
		this.n(script);
		int scanDepth=vE.Ih(script.IF("rowscandepth"),100);
		int pageSize=vE.Ih(script.IF("pagesize"),10000);
		bool exposeTimestamp=vE.Ij(l.IF("ExposeColumnTimestamp"),false);
		fU options=new fU();
		options.s();
		options.M=true;
		options.f=true;
		options.H=true;
		options.q=true;
		options.A=true;
		options.o=true;
		columnTypes=new ft(options);
		string url=p(script) + "?n=" + pageSize;
		RZ request=new RZ(script.QM(),F);
		request.FZ(true);
		request.YW(url);
		request.O("application/x-protobuf");
		request.HO(true);
		Rf connection=new Rf(request);
		byte[] data=null;
		bool flag;
		// The same request is read again on each pass; only an empty body or CollectColumns ends
		// the loop.
		while (hasMore){
			try {
				RD reader=new RD();
				data=reader.T(connection,"get");
				R(data);
				flag= !(dmr == null);
				if (flag){
					throw dmr;
				}
				flag= !(data == null || !(data.Length > 0));
				if (flag){
					CollectColumns(RDa.O().O(data),scanDepth);
				}
				else {
					hasMore=false;
				}
			}
			catch (Exception ex){
				flag= !(connection == null);
				if (flag){
					connection.B();
				}
				throw new WY("ApacheHBaseOpsListColumns",ex.Message,ex);
			}
		}
		flag= !(connection == null);
		if (flag){
			connection.B();
		}
		R(l,columnTypes,this.columnNames,columnEncodings,exposeTimestamp);
	}
	private void CollectColumns(RDa rows,int scanDepth){
		string encoding=vE.IM(l.IF("ColumnEncoding"),"None");
		string detectionScheme=vE.IM(l.IF("typedetectionscheme"),"None");
		int rowCount=rows.H().Count;
		// Truncates the page at the depth: rowscandepth 100 with 60 rows already seen and 50
		// returned keeps 40 and stops. Zero or less means no limit.
		bool flag=scanDepth <= 0 || !(rowCount > scanDepth - scannedRows);
		if (!flag){
			rowCount=scanDepth - scannedRows;
			hasMore=false;
		}
		for (int rowIndex=0;rowIndex < rowCount;rowIndex++){
			string previous="";
			for (int cellIndex=0;cellIndex < rows.H()[rowIndex].k().Count;cellIndex++){
				string column=rows.H()[rowIndex].k()[cellIndex].k().f();
				flag= !(column.Equals(previous));
				if (!flag){
					continue;
				}
				previous=column;
				flag=this.columnNames.ContainsKey(column);
				if (!flag){
					string lowerName=column.ToLower();
					flag= !(lowerNames.ContainsKey(lowerName));
					// Clashes after lower-casing get a numeric suffix, as in RBi.s, e.g. cf:Name
					// then cf:name gives cf:name_1.
					if (!flag){
						int suffix=0;
						do {
							suffix++;
							lowerName=column.ToLower() + "_" + suffix;
						}
						while (lowerNames.ContainsKey(lowerName));
						this.columnNames.k(column,column + "_" + suffix);
					}
					else {
						this.columnNames.k(column,column);
					}
					lowerNames.k(lowerName,"");
				}
				flag= !vE.IV(encoding,"None");
				if (!flag){
					RBJ cell=rows.H()[rowIndex].k()[cellIndex].U();
					columnEncodings.k(column,"UTF8");
				}
				else {
					columnEncodings.k(column,encoding);
				}
				// RowScan feeds every sampled value to columnTypes; otherwise an unseen column is
				// typed string.
				flag= !vE.IV(detectionScheme,"RowScan");
				if (!flag){
					string value=rows.H()[rowIndex].k()[cellIndex].U().f();
					columnTypes.B(column,value);
				}
				else {
					flag=columnTypes.k(column);
					if (!flag){
						columnTypes.G(column,"string");
					}
				}
			}
		}
		this.scannedRows+=rowCount;
	}
}
}
