using System;
using System.Text;

using EvdeFen.Trax;
using EvdeFen.Trax.json;
using rsb;

namespace by160I
{
	/*
	Tests connectivity to YOUTUBEANALYTICS
	
	rsbCommand	: TESTCONNECTION {}
	{test connections do not require any inputs}
	             
	rsbResult	: TESTCONNECTION {'success':'boolean'}
	{test connections return true or false whether or not they succeeded}    	       
	*/
	class Elo : ESS, Hp
	{
		/// <summary>
		/// Checks the access token, then runs a GET on the groups endpoint; any failure is reported
		/// as a connection failure.
		/// </summary>
		public void Cg(EtU opdata)
    	{
    		A (opdata);
    		
    		if (EWH.Dx (this.b.GetAttr ("accesstoken"))) {
    			throw Epr.py ("TestConnectionException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
    		}
						            
			try {			
				this.b.SetAttr("jsonPath", "/json/items");
        		this.b.SetAttr("url", ESS.ckx + "groups");
				this.b.SetAttr("requesttype", "GET");
				f.qD (new ElX (), this.b);
				f.qC("success", "true");
				f.aD();				
			} catch (Exception e) {
				throw Epr.py ("TestConnectionException", "Connection failed: {0}", e.Message);
			}
		}

		public string Fp()
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append("<rsb:info                     desc='Test the connection to Google Analytics.'>");
			sb.Append("<output name='success'        desc='Whether the test was successful or not.' />");
			sb.Append("</rsb:info>");
			
			return sb.ToString();
		}
	}
}
