/*
 * Fetches a single HBase row by table and row key over REST as protobuf and pushes it as one
 * output row. gZ builds the URL from the escaped TableName and rowkey inputs and parses only a
 * non-empty reply. PushRow reads just the first returned row, writing its key under rowkey and one
 * field per cell.
 */
using System;
namespace fendavel {
internal class RBa : RBv, xM {
	public string Fy(){
		string result=null;return result;
	}
	public void gZ(RRY script){
		this.n(script);
		RoB.f("TableName",script);
		RoB.f("rowkey",script);
		string url=RBv.Y(script.QM()) + vE.CS(script.IF("TableName")) + "/" + vE.CS(script.IF("rowkey"));
		RZ request=new RZ(l.QM(),F);
		request.FZ(true);
		request.YW(url);
		request.O("application/x-protobuf");
		request.HO(true);
		Rf connection=new Rf(request);
		byte[] data=null;
		try {
			RD reader=new RD();
			data=reader.T(connection,"get");
			R(data);
			bool hasData= !(data == null || !(data.Length > 0));
			if (hasData){
				PushRow(RDa.O().O(data));
			}
		}
		catch (Exception ex){
			throw new WY("ApacheHBaseGetSingleRow",vE.RP(ex));
		}
		finally {
			connection.B();
		}
	}
	private void PushRow(RDa rows){
		string encoding=vE.IM(l.IF("ColumnEncoding"),"None");
		bool exposeTimestamp=vE.Ij(l.IF("ExposeColumnTimestamp"),false);
		RGt row=l.QN();
		row.IZ(true);
		row.Ib("*");
		row.cr(RBv.q,rows.H()[0].n().f());
		for (int index=0;index < rows.H()[0].k().Count;index++){
			string column=rows.H()[0].k()[index].k().f();
			string value="";
			// None and UTF8 both read the cell as text; BASE64 turns the raw bytes into text with
			// vE.CF; any other encoding leaves the value empty.
			bool flag= !vE.IV(encoding,"None");
			if (!flag){
				RBJ cell=rows.H()[0].k()[index].U();
				value=cell.f();
			}
			else {
				flag= !vE.IV(encoding,"UTF8");
				if (!flag){
					value=rows.H()[0].k()[index].U().f();
				}
				else {
					flag= !vE.IV(encoding,"BASE64");
					if (!flag){
						value=vE.CF(rows.H()[0].k()[index].U().Y());
					}
				}
			}
			row.cr(column,value);
			flag= !exposeTimestamp;
			if (!flag){
				// For example column cf:a gains a sibling field cf:a_updatetime holding the cell
				// timestamp.
				string timestampColumn=column + RBv.G;
				long timestamp=rows.H()[0].k()[index].e();
				row.cr(timestampColumn,timestamp + "");
			}
		}
		l.Qg();
	}
	public RBa(){
	}
}
}
