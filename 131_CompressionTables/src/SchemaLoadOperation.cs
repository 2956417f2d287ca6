/*
 * Sends a SOAP GetDBMetaData request and reads each returned query set. For every query set whose
 * name matches the context's Cluster property, it writes one row per query name it finds. If no
 * rows come back, it throws SchemaException.
 */
using System;
using System.Security;
#pragma warning disable 0168
namespace Compression.Tables{
class SchemaLoadOperation : SqlServiceBase, IClusterOperation{
public string GetLabel(  ) {
string sCL = null;
return sCL;
}

public void Execute(IServiceContext conn2200 ) {
string cluster = conn2200.GetProperty("Cluster");
 string request = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <GetDBMetaDataRequest>\n   <IncludeStoredProcedures>1</IncludeStoredProcedures>\n   <ClusterType/>\n  </GetDBMetaDataRequest>\n </soap:Body>\n</soap:Envelope>";      

string res;
	res = SendSoapRequest(conn2200, "GetDBMetaData", request);
			
				SoapResponseReader doc = new SoapResponseReader(conn2200 );
	doc.SetRowPath(null,"/Envelope/Body/GetDBMetaDataResponse/QuerySets/QuerySet",true);
		doc.Load(res);
			ResultSet<ResultRow> nodeList =doc.GetRows();
				
		if(nodeList==null)	throw(new SchemaException("get schema error" ));
	for(int i = 0; i<nodeList.Count() ; i++){
	
		bool exit = true;
		
		int x = 0;
		
		// The first query attribute has no index and later ones are numbered from 1; after reading
		// the unnumbered name, x is 1, so the next key is querysetqueries_querysetquery_1_name.
		string attName = "querysetqueries_querysetquery_name";
		string spName = nodeList.GetItem(i) .GetAttr( "name");
			if(NameMatcher.Matches(cluster, spName))
			do{
				string queryName = nodeList.GetItem(i) .GetAttr( attName);	
				x ++;
				if(!TextValidator.IsEmpty( queryName)){					
					attName = "querysetqueries_querysetquery_" + x + "_name";
					
					conn2200.SetValue("spName", queryName);
					conn2200.WriteRow();
				}
				else {
					// The first empty name ends the loop, so names after a gap are never read.
					exit = false;
				}	
				}while(exit);
	}

	}
}
}
