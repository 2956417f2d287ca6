/*
 * Writes to or deletes from an HBase row over REST with a JSON body. gZ requires TableName, rowkey
 * and operation, appends optional column and timestamp to the URL, sends a DELETE operation
 * through connection.e and all others through connection.k, and pushes Success true when no
 * exception occurs.
 */
using System;
namespace fendavel {
internal class RBp : RBv, xM {
	public string Fy(){
		string result="";return result;
	}
	public void gZ(RRY script){
		this.n(script);
		RoB.f("TableName",script);
		RoB.f("rowkey",script);
		RoB.f("operation",script);
		string url=RBv.Y(script.QM()) + vE.CS(script.IF("TableName")) + "/" + vE.CS(script.IF("rowkey"));
		bool flag=vE.DZ(script.IF("column"));
		if (!flag){
			url=url + "/" + script.IF("column");
		}
		flag=vE.DZ(script.IF("timestamp"));
		if (!flag){
			url=url + "/" + script.IF("timestamp");
		}
		RZ request=new RZ(script.QM(),F);
		request.YW(url);
		request.Fs("application/json");
		request.O("application/json");
		request.HO(true);
		Rf connection=new Rf(request);
		connection.j(BuildRequestBody());
		try {
			// The operation name is compared after upper-casing, so delete and Delete match too.
			flag= !script.IF("operation").ToUpper().Equals("DELETE");
			if (!flag){
				connection.e();
			}
			else {
				connection.k();
			}
			script.JV("Success","true");
			script.Qg();
		}
		catch (Exception ex){
			throw new WY("ApacheHBaseOpsSendData",script.IF("Operation") + " failed: " + ex.Message);
		}
		finally {
			connection.B();
		}
	}
	private string BuildRequestBody(){
		// Paths and values pair up by index, so the two lists must be the same length; each pair
		// is set into the Ml object with json.i.
		bool mismatch= !(l.Ig("JSONRequestPath") == l.Ig("JSONRequestValue"));
		if (!mismatch){
		}
		else {
			throw new WY("ApacheHBaseOpsSendData","You must specify an JSONRequestPath for each JSONRequestValue, and vice versa.");
		}
		Ml json=new Ml();
		int index;
		for (index=0;index < l.Ig("JSONRequestPath");index++){
			json.i(vE.IM(l.Jb("JSONRequestPath",index),""),vE.IM(l.Jb("JSONRequestValue",index),""),Ma<Mi>.V);
		}
		string body=json.ToString();
		return body;
	}
}
}
