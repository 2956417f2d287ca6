/*
 * Lists table names from the root of the configured HBase REST server, read as protobuf. Unless
 * includedisabledtables is true, a second request to status/cluster collects the table names found
 * in the cluster's region list, and only tables among them are pushed. Each pushed row carries
 * just the name field.
 */
using System;
namespace fendavel {
internal class RBY : RBv, xM {
	public string Fy(){
		string result="";return result;
	}
	public void gZ(RRY script){
		this.n(script);
		RZ request=new RZ(l.QM(),F);
		request.FZ(true);
		request.YW(Y(l.QM()));
		request.O("application/x-protobuf");
		request.HO(true);
		Rf connection=new Rf(request);
		byte[] data=null;
		RDG tableList=null;
		try {
			RD reader=new RD();
			data=reader.T(connection,"get");
			R(data);
		}
		catch (Exception ex){
			throw new WY("ApacheHBaseTablesList",vE.RP(ex));
		}
		finally {
			connection.B();
		}
		try {
			tableList=RDG.w().O(data);
		}
		catch (Exception ex){
			throw new WY("ApacheHBaseTablesList",ex.Message);
		}
		// Defaults to false, so the status request is made unless disabled tables are asked for;
		// the map serves only as a set of names.
		bool includeDisabled=vE.Ij(l.IF("includedisabledtables"),false);
		kJB<string,string> enabledTables=new kJB<string,string>();
		bool flag=includeDisabled;
		if (!flag){
			request=new RZ(l.QM(),F);
			request.YW(Y(l.QM()) + "status/cluster");
			request.O("application/x-protobuf");
			request.HO(true);
			connection=new Rf(request);
			data=null;
			try {
				RD reader=new RD();
				data=reader.T(connection,"get");
				R(data);
			}
			catch (Exception ex){
				throw new WY("ApacheHBaseTablesList",vE.RP(ex));
			}
			finally {
				connection.B();
			}
			try {
				RDM status=null;
				status=RDM.Y().O(data);
				for (int nodeIndex=0;nodeIndex < status.R().Count;nodeIndex++){
					RDM.wG.wk node=status.R()[nodeIndex];
					for (int regionIndex=0;regionIndex < node.e().Count;regionIndex++){
						string regionName=node.e()[regionIndex].q().f();
						// The text before the first comma is taken as the table, e.g. t1,row,123
						// gives t1; a name without a comma, or one starting with a comma, is kept
						// whole.
						int commaIndex=regionName.IndexOf(',');
						flag= !(commaIndex > 0);
						if (!flag){
							regionName=Rho.a(regionName,0,commaIndex);
						}
						enabledTables.B(regionName,"");
					}
				}
			}
			catch (Exception ex){
				throw new WY("ApacheHBaseTablesList",ex.Message);
			}
		}
		RGt row=l.QN();
		row.IZ(true);
		for (int tableIndex=0;tableIndex < tableList.C().Count;tableIndex++){
			string tableName=tableList.C()[tableIndex];
			// Every listed table passes when includeDisabled is true.
			flag= !includeDisabled && !(enabledTables.ContainsKey(tableName));
			if (!flag){
				row.ct("name",tableName);
				script.Qg();
			}
		}
	}
}
}
