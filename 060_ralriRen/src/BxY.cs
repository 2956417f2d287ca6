using System;
using System.Net.Sockets;
using System.Xml.Serialization;
using ralriRen;

namespace ralriRen
{
	class BxY : BPk, wT
	{

		// This method is meant to override the default INFO that
		// is returned when the user requests INFO from a
		// connector.  
		//
		// This method is totally optional, but it allows you to override
		// the default behavior as depicted by this method.
		public string NV()
		{
			/**************
				Part 0.  Core declarations
			 **********/
			BEA sb = new BEA();

			/*****************************************
				Part 1.  Choose info name and description
			 *****************************************/

			sb.tD("<rsb:info" + "                      desc='Calls the Execute method on CRM Dynamics, building the request soap based on user inputs.'>"); //: Place info name and description in this field, and any other <rsb:info> attribute. Do not remove << "... + // >>.

			/* Part 2.  Embed Base Info  
			 */
			sb.tD(BPd.ciy); // Always put this "ALIAS.. TEST CONNECTION" stuff from BaseConnector as first  arguments.
			//: No additional entities should go at this part of the code.

			/* Part 3.  Place Input Parameters for this connection here.
			 *  Unlike Base Info, these inputs may be in any desired order.
			 */

			// Connection input parameters

			sb.tD("<input name='entitypath'       desc='A path to individual entities in the response. For example, using RetrieveMultiple in CRM 4.0 API, the xpath would be: /Envelope/Body/RetrieveMultipleResponse/RetrieveMultipleResult/BusinessEntities/BusinessEntity.' />");
			sb.tD("<input name='crmsdk'           desc='The version of crm sdk your SOAP request has been created for.' default='CRM 4.0' values='CRM 4.0, CRM 2011'/> ");
			sb.tD("<input name='soapbody'         desc='The body of the soap message.' />");
			sb.tD("<input name='requestname'      desc='The name of the request. For example, AssociateRequest.' />");
			sb.tD("<input name='paramname#'       desc='The name of an input parameter.' />");
			sb.tD("<input name='paramtype#'       desc='A type of the input parameter.' values='BigInt,Boolean,CalendarRules,DateTime,Decimal,Double,EntityName,Integer,Lookup,Owner,Customer,ManagedProperty,Memo,Money,PartyList,Picklist,State,Status,String,Uniqueidentifier,Virtual,Rawxml,Relationship' />");
			sb.tD("<input name='paramvalue#'      desc='The value of the parameter.' />");
			sb.tD("<input name='paramlogicalname#'  desc='The logical name for the entity. This is required for entity reference types such as Lookup. For instance: account, contact, lead.' />");

			sb.tD("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");

			//: Common connection properties are placed via macro.
			sb.tD("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.' " + " values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.' " + " values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"); //: Do not remove.

			//: Common firewall properties, as above.
			sb.tD("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"); //: Do not remove.

			//: Common log parameters as above.
			sb.tD("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"); //: Do not remove.

			//: This SPACE is required after all input parameters before we begin output params.
			sb.tD("");

			/* Part 4.  Place ALL Output Schema for this connection / query here.
			 *  This is different from the Input Parameters in that we add special commands 
			 *  like "<col></col>" for each individual output parameter.
			 *  
			 *  The order of these columns directly corresponds to the order 
			 *  of the columns used in the select statement for a select for these tables.
			 */
			sb.tD("<output name='*'             desc='Output varies depending on the type of entity.' />");
			


			//: Info Epilogue.
			sb.tD("</rsb:info>");


			/*****************************************
				Part 5.  Format, return and watch for errors.
			 *****************************************/
			string result = sb.ToString();


			return result;
		}

		//' <summary>
		//' Qh builds the execute request, sends it and reads the response.
		//' </summary>
		//' <param name="q">The request object.</param>
		//'  <returns> Nothing.</returns>
		private BuM request = null;

		public void Qh(BuM q)
		{
			// Save so everyone can use it.
			this.request = q;

			// Read any properties common to all connections.
			this.x(q);

			// Fetch input params and create vars.
			string crmSdk = q.bQ("" + "crmsdk");

			if (BEM.e(crmSdk, "CRM 4.0")==true)
			{
				throw Bni.i("ExecuteRequestException", "Use CRM 2011 requests for {0}. CRM 4.0 requests are not compatible with {0} in this version." , q.bQ(InputNames.G));
			}


			// Get the entity path.
			entityPath = q.bQ("entitypath");

			// Build the request.
			BuildRequest(q);

			// Watch for error.
			((BPd)this).g("ExecuteRequestException");
		}

		private void BuildRequest(BuM q)
		{
			// Read custom parameters (unique to this connection)
			string serviceURL = "";

			string soapLogName = "";

			// Determine the serviceUrl and the soap namespace.
			serviceURL = ((BPd)this).f + "/XRMServices/2011/Organization.svc";
			soapLogName = "http://schemas.microsoft.com/xrm/2011/Contracts/Services";

			// Get soap exchange data.
			string soapinput = q.bQ("soapbody");

			// Format the soap message.
			string soapevent = "  ";
			string requestname = q.bQ("requestname");
			if (BYn.kj(soapinput) == false)
			{

				// The user supplied the soap body, so just wrap it.
				soapinput =
					"\r\n" + soapevent + "<soap:Body>\r\n" +
					soapinput +
					"\r\n" + soapevent + "</soap:Body>\r\n" +
					"</soap:Envelope>";
			}
			else
			{
				if (BYn.kj(requestname) == true)
				{
					throw Bni.i("CoreException", "Either the SoapBody or RequestName must be specified.");
				}

				// Append "Request" to the end of the request name dependent on naming scheme of CRM.
				if (requestname.EndsWith("Request") == false)
				{
					requestname = requestname + "Request";
				}


				soapinput = soapinput + "\r\n" + soapevent + "<soap:Body>\r\n";

				// The Execute Part.
				soapinput = soapinput +
					(soapevent = soapevent + "  ") +
					"<Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
					(soapevent = soapevent + "  ") +
					"<request i:type=\"b:" + BYn.kt(requestname) +
					"\"  xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\r\n" +
						// Build parameters structure.
						this.c(q, soapevent = soapevent + "  ", "Parameters");

				// Add additional request attributes.
				soapinput = soapinput + soapevent + "<b:RequestId i:nil=\"true\" />\r\n";

				// The request name in the soap request has the suffix left off.
				soapinput = soapinput + soapevent + "<b:RequestName>" + BEM.M(requestname, 0, requestname.Length - 7) + "</b:RequestName>\r\n";

				// Close all the open tags.
				soapinput = soapinput + (soapevent = BEM.M(soapevent, 0, (soapevent.Length - 2))) +
					"</request>\r\n";

				soapinput = soapinput + (soapevent = BEM.M(soapevent, 0, (soapevent.Length - 2))) +
					"</Execute>\r\n";

				soapinput = soapinput + (soapevent = BEM.M(soapevent, 0, (soapevent.Length - 2))) +
					"</soap:Body>\r\n" +
					(soapevent = BEM.M(soapevent, 0, (soapevent.Length - 2))) +
					"</soap:Envelope>\r\n";
			}

			// Issue query and get response.
			string output = "";
			if (((BPd)this).R)
			{
				output = BPk.x(((BPd)this).I, serviceURL, BPk.U("Execute", false), soapinput);
			}
			else
			{
				output = BPd.U(
					((BPd)this).I,
					null, serviceURL,
					this.w(q.bQ(InputNames.Q),
							"Execute",
							serviceURL, false) +
							soapinput);
			}

			// Watch for results
			if (BYn.kj(q.bQ("entitypath")) == false)
			{
				J(output);
			}
			else
			{
				// Make result available for later use.
				q.mu("responsesoap", output);
				q.YG();
			}
		}

		public override void p(string element, string name, string value, bool flag)
		{
			try
			{
				OnElementStart(h.ToString(), cjg, cjf.ToString());

				base.p(element, name, value, flag);
			}
			catch (System.Exception effe)
			{
				if (BYn.kj(cjd))
				{
					cjd = BYn.SJ("The XML could not be parsed: {0}" , BYn.On(effe));
				}
			}
		}

		public override void D(string element, string name, string value, bool flag)
		{
			try
			{
				base.D(element, name, value, flag);

				OnElementEnd(h.ToString(), cjg);
			}
			catch (System.Exception effe)
			{
				if (BYn.kj(cjd))
				{
					cjd = BYn.SJ("The XML could not be parsed: {0}" , BYn.On(effe));
				}
			}
		}

		//' <summary>
		//' An element has begun. Records attribute types and emits the finished entity row.
		//' </summary>
		protected internal void OnElementStart(string element, string name, string value)
		{
			if (rowPending == true)
			{
				// We don't know the entity type in advance, sometimes,
				// so we store it on fly.
				if (BYn.kj(value) == false)
				{

					// Keep a readable name.
					string pretty = BEM.f(element, entityPath.Length + 1);

					// Replace / with _
					pretty = pretty.Replace("/", "_");

					// Set attribute type. 
					request.mu(pretty + "#", value);
				}

				// Are we on the starting tag for a new entity?
				if (element.ToLower().Equals(entityPath.ToLower()) == true)
				{
					request.YG();
					rowPending = false;
				}
			}
		}

		//' <summary>
		//' An element has ended.
		//' </summary>
		protected internal void OnElementEnd(string element, string name)
		{
			if (entityPath.ToLower().Equals(element.ToLower()) == true)
			{
				rowPending = true;
			}
		}

		// Set when an entity has ended and its row is still to be emitted.
		private bool rowPending = false;


		// The path to the entities in the response.
		private string entityPath = "";
	}
}
