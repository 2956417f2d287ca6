/*
 * Updates one entity through a SOAP Update call and reports the result on the request. vd keeps
 * the request and calls R, then UpdateEntity checks the id, builds the Update envelope and posts
 * it through one of two transport branches. The parser then calls P, which passes each event to
 * ReadElement. On the updateresponse element it marks success, echoes the id and emits a row. At
 * sni.en with no update response seen, it marks failure instead.
 */
using System;
using System.Security;


using evdefen.util;

using System.Xml.XPath;

namespace pelnoFen {
  class scY : sna, iU {
    /// <summary>
    /// Set once the update response is seen, so the later sni.en event does not overwrite success
    /// with false.
    /// </summary>
    private bool updated = false;
    /// <summary>
    /// Request given to vd. ReadElement writes the outcome into it.
    /// </summary>
    private sUx request;

    public scY() {}

    /// <summary>
    /// Builds the text that lists this operation's inputs and output, with snd.cmw placed right
    /// after the info tag.
    /// </summary>
    public string rg() {
      
      sri h = new sri();
      h.As( "<rsb:info                    desc='Updates a given entity in MSCRM.'>");
      h.As(snd.cmw);
      h.As( "<input name='entityset'      desc='The entity set to add to.' required='true' />");
      h.As( "<input name='id'             desc='Id or guid of the item that is being updated.' required='true' />");
      h.As( "<input name='primarykey'     desc='The primary key name for MSCRM V4.0' />");    
      h.As( "<input name='propertyname#'  desc='The name of a property to insert.' />");
      h.As( "<input name='propertyvalue#' desc='The value of the property to insert. Use the index# to match the name and data.' />");
      h.As( "<input name='propertytype#'  desc='The type of property you are inserting. For example, Edm.String.' />");
      h.As("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      h.As("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      h.As("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      h.As("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
      h.As("");
      h.As( "<output name='id'            desc='Id of the entity.' />");
      h.As( "</rsb:info>");
        
      String result = h.ToString();
      return result;
    }
  
	  public void vd(sUx req) {
      request = req;
		
		  //
		  // Get the datasource information for the this table.  This info will be referenced
		  // on function called via this class.  Set the API request header object here.
		  // This will be use via all the function call.
		  //
      R(req);
			this.UpdateEntity(req);
	  }  

    /// <summary>
    /// Throws CoreException when sKn.cV flags the id. The logical name comes from snd.H on the h
    /// value and the attribute pairs from sna.S.
    /// </summary>
    protected internal void UpdateEntity(sUx req) {

      string Id = req.fv(sni.Tq);
      if (sKn.cV(Id)) {
        throw swc.S("CoreException", "The Id attribute is null or empty");
      }
      //
      // Post the XML to the location, read the result and dump it into XML
      //
      String action = sna.N(cng);
      String envelope = this.BuildEnvelope(req, snd.H(req.fv(sni.h)), sna.S(req), Id);

      // Same two transport branches as the query classes. One passes the sna.I header separately;
      // the other puts the header from w in front of the envelope for snd.R.
      if (((snd)this).O == true) {
				((snd)this).M(sna.j(W, action, sna.I("Update", false), envelope));
      }
      else {
				((snd)this).M(snd.R(W, (snc) null, action, (w(req.fv(sni.n), "Update", action, false) + envelope)));
      }
    }
    /// <summary>
    /// {0} escaped logical name, {1} attribute pairs inserted as given, {2} escaped id. The req
    /// argument is not used here.
    /// </summary>
    private string BuildEnvelope(sUx req, string Name, string PropertyKeyValue, string Id) {
      string str;
        str = String.Format(UpdateEnvelope, SecurityElement.Escape(Name), PropertyKeyValue, SecurityElement.Escape(Id));
      return str;
    }

	  /// <summary>
	  /// ReadElement runs before the base handler. An exception keeps the first parse message in Y
	  /// and skips base.P.
	  /// </summary>
	  public override void P(String action, String proxyloc, String firewallloc, Boolean proxyauto) {
		  try {
		 		ReadElement(cne.ToString(), e, cnf.ToString());
        base.P(action, proxyloc, firewallloc, proxyauto);
		  }
		  catch (System.Exception ex) {
		    if (sKn.cV(this.Y)) {
		      this.Y = sKn.dA("The XML could not be parsed: {0}", sKn.Pt(ex));
		    }
	    }
	  }
  	
    protected internal void ReadElement(String action, String modifiedAction, String xml) {
			if (action.ToLower().Equals ("/envelope/body/updateresponse")) {
        this.updated = true;
        // Echoes the id from the request as an output column, next to success.
        request.Yi(sni.Tq, request.fv(sni.Tq));
				request.Yi("success", "true");
	      request.nW();
			}
			else if (action.ToLower().Equals (sni.en) && !this.updated) {
				// On failure only success is set; nW is not called here.
				request.Yi("success", "false");
			}
	  }


    /// <summary>
    /// {1} sits inside Attributes, so the text from sna.S must already be attribute pair markup.
    /// EntityState is sent as nil and the other collections are sent empty.
    /// </summary>
    private static string UpdateEnvelope = @"
  <soap:Body>
      <Update xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"">
         <entity xmlns:b=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
            <b:Attributes xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
{1}
            </b:Attributes>
            <b:EntityState i:nil=""true""/>
            <b:FormattedValues xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
            <b:Id>{2}</b:Id>
            <b:LogicalName>{0}</b:LogicalName>
            <b:RelatedEntities xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
         </entity>
      </Update>
   </soap:Body>
</soap:Envelope>";
  }
}
