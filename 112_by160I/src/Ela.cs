/*
 * Sends an update as a PUT through ElX. The URL is ESS.ckx plus the table name, and the body is G
 * of the table name with an empty list. The request attributes live on the inherited b object,
 * which A(opdata) prepares first.
 */
using System;
using System.Text;

using EvdeFen.Trax;
using EvdeFen.Trax.json;
using rsb;

namespace by160I
{
	/*
	Executes a UPDATE on YOUTUBEANALYTICS
	*/	
	class Ela : ESS, Hp
	{
		public void Cg(EtU opdata)
    	{
			A (opdata);
			String tableName = this.b.GetAttr("tableName");
			String url = ESS.ckx + tableName;
			this.b.SetAttr("url", url);
			this.b.SetAttr("postdata", G(tableName, new EXr<String>()));
			this.b.SetAttr("requesttype", "PUT");
			f.qD (new ElX (), this.b);
    	}
		
		public string Fp()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<rsb:info                     desc='Executes a request against Hubspot.'>");
			sb.Append("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			sb.Append("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			sb.Append("</rsb:info>");
			
			return sb.ToString();
		}  
	}
}
