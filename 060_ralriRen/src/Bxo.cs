namespace ralriRen
{
	using System;
	using System.Security.Cryptography;
	using System.Threading;
	using System.ServiceProcess;
	using System.Management;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.Runtime.Remoting;

	//' <summary>
	//' Runs a FetchXML query and reads the results page by page.
	//' </summary>
	class Bxo : BPl, wT
	{

		// Connection and query members.
		private BuM request = null;

		// This method is meant to override the default INFO that
		// is returned when the user requests INFO from a
		// connector.  
		//
		// This method is totally optional, but it allows you to override
		// the default behavior as depicted by this method.
		public string NV()
		{
			BEA sb = new BEA();

			/*****************************************
				Part 1.  Choose info name and description
			 *****************************************/

			sb.tD("<rsb:info" + "                      desc='Returns information about all entities and their columns in MSCRM.'>"); //: Place info name and description in this field, and any other <rsb:info> attribute. Do not remove << "... + // >>.

			/* Part 2.  Embed Base Info  
			 */
			sb.tD(BPd.ciy); // Always put this "ALIAS.. TEST CONNECTION" stuff from BaseConnector as first  arguments.
			//: No additional entities should go at this part of the code.

			/* Part 3.  Place Input Parameters for this connection here.
			 *  Unlike Base Info, these inputs may be in any desired order.
			 */
			sb.tD("<input name='fetchXML'         desc='The XML to fetch.' required='true' />"); // This input is required for the connection.

			sb.tD("<input name='pagesize'         desc='Determines what the return number of entity per page.' default='50'/>");
			sb.tD("<input name='pagecount'        desc='The page number of results currently being read.' />");
			sb.tD("<input name='resultsreturned'  desc='Number of results already returned.' />");
			sb.tD("<input name='cookiestring'     desc='A cookie string pertaining to the next set of results.' />");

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
		//' Qh builds the fetch request, sends it and reads the results.
		//' </summary>
		//' <param name="q">The request object.</param>
		//'  <returns> Nothing.</returns>
		public void Qh(BuM q)
		{
			// Save so everyone can use it.
			this.request = q;

			// Read any properties common to all connections.
			((BPd)this).x(q);


			// Fetch input params and create vars.
			// The page size falls back to the default when not given.
			string recordsPerPage = "";

			if (!BYn.kj(q.bQ(InputNames.xT)))
				this.rowsReturned = BYn.kF(q.bQ(InputNames.xT));

			if (!BYn.kj(q.bQ(InputNames.xj)))
				pagingCookie = q.bQ(InputNames.xj);

			if (!BYn.kj(q.bQ(InputNames.xG)))
				pageNumber = BYn.kF(q.bQ(InputNames.xG));

			recordsPerPage = q.bQ(InputNames.xY);
			if (BYn.kj(recordsPerPage) == true)
				recordsPerPage = "" + BPd.cja;

			string fetchCount = q.bQ(InputNames.xd);
			if (!BYn.kj(fetchCount))
				maxRows = BYn.kF(fetchCount);
			else
				maxRows = -1;

			// Build the request
			this.ExecuteFetch(q, recordsPerPage, "" + pageNumber, pagingCookie);

			// Parse the rows held in the fetch result.
			if (!BYn.kj(fetchResult))
			{
				cje = new Hx(this);
				cje.B(false);
				cje.f(fetchResult);
			}
		}

		private void ExecuteFetch(BuM fetchRequest, string pageSize, string page, string cookie)
		{
			// Get fetch XML
			string fetch = fetchRequest.bQ(InputNames.T);

			if (BYn.kj(fetch))
				throw Bni.i("CoreException", "The fetchXML is null or empty.");

			string fetchToUse = fetch.Replace("<fetch ", "<fetch paging-cookie=\"" + System.Security.SecurityElement.Escape(cookie) + "\" page=\"" + page + "\" count=\"" + pageSize + "\" ");
			fetchToUse = fetchToUse.Replace("\r\n", "");

			fetchToUse = BYn.kt(fetchToUse);

			string soapreq = x(fetchToUse);

			// Now, we do the Execute part.
			string soapURL = q(base.f, "Fetch");

			string outputsoap = BPd.U(((BPd)this).I, null, soapURL, v(fetchRequest.bQ(InputNames.Q)) + soapreq);

			// Read the response.
			this.J(outputsoap);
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
		//' Handles the start of an element.
		//' </summary>
		protected internal void OnElementStart(string element, string name, string value)
		{ 
			
			// Parse path
			string path = element.ToLower();
			
			// Are we recording output?
			if (path.Equals(fetchResultPath)==true)
            {
                fetchResult = value;
            }

            if( path.Equals(resultPath)==true ) 
            {
                    
                    //fetch return number of records specified in fetch with count attribute.
                    if( maxRows == -1 || maxRows > this.rowsReturned )
                    {

                        this.rowsReturned++;
                        // If the server said there are more records, query for next page
                        if (hasMoreRecords)
                        {
                            // Rebuild query.
                            request.mu("rows@next", this.rowsReturned + "\r\n" + (pageNumber+1) + "\r\n" + pagingCookie);

                        }

	
	                    // Emit row.
	                    request.YG();

                    }
            }
            else if( path.StartsWith(resultPath)==true ) { // Inside a <result>.
                
                // Get the attribute type from the node name.
                string entityName = "";

                if (name.IndexOf(".")==-1)
                {
                    // The logical names are looked up once and kept.
                    if (logicalNames == null) {

                        entityName = request.bQ("cache:" + name);
                        if (BYn.kj(entityName))
                        {
                            // Look for cached attribute types.
                            string cachedType = request.bQ("cache:" + name + InputNames.Wh);
                            string cachedAltType =  request.bQ("cache:" + name + InputNames.Wi);
                        
                            if (!BYn.kj(cachedType))
                            {
                                // use cached version
                                entityName = cachedType.ToLower();
                            }
                            else if (!BYn.kj(cachedAltType))
                            {
                                // use cached version                       
                                entityName = cachedAltType.ToLower();
                            }
                            else
                            {
                                Bxw crm = new Bxw();
                            
                                // refresh cache value
                                String logicalNameResponse = "";
                                try
                                {
                                    logicalNameResponse = crm.U(request);

                                    // cache logical name collection
                                    logicalNames = BPl.s(request, logicalNameResponse);

                                    // save logical name
                                    entityName = (string) logicalNames.U(name.ToLower());
                                }
                                catch (System.Exception)
                                {
                                    // If we could not find the logical name, 
                                    // just ignore and it will show up as is.
                                    entityName = "";

                                }
                            }
                        }
                        else
                        {
                            // use cached version
                            entityName = entityName.ToLower();
                        }
                    }
                    else
                    {
                        entityName = (string) logicalNames.U(name.ToLower());
                    }
                }
                else
                {
                    // Dotted names are written with underscores.
                    name = BYn.Cf(name, ".", "_");
                }

                // if the node type is lookup or customer or owner, store the value under the type suffix
                if ( BYn.kj(entityName) == false && (entityName.Equals("lookup") || entityName.Equals("customer") || entityName.Equals("owner")))
                {
                    request.mu(name + InputNames.Wh, value);                    
                }
                else
                {
                    request.mu(name, value);
                }
            }
        }

        //' <summary>
        //' Handles the end of an element.
        //' </summary>
        protected internal void OnElementEnd(string element, string name)
        {
            string path = element.ToLower();
            if (path.Equals(resultSetPath) == true)
            {

                // Read the attributes of the result set.
                int top = cje.L();
                for (int i = 0; i < top; i++)
                {
                    // Are there more records in the result set?
                    if (cje.g(i).Equals("morerecords") == true)
                    {
                        hasMoreRecords = (cje.H(i).Equals("1")) ? true : false;
                    }
                    else if (cje.g(i).Equals("paging-cookie") == true)
                    {
                        pagingCookie = cje.H(i);

                    }


                }

            }
            else if (path.StartsWith(resultPath) == true && element.Length > resultPath.Length)
            {
                // Store the attributes of this element.
                int top = cje.L();
                for (int i = 0; i < top; i++)
                {
                    // Stuff ATTRIBUTE value.
                    request.mu(name + "_" + cje.g(i),
                        cje.H(i));
                }
            }
        }       

        private string fetchResult = "";

        // Paging state; the paging cookie is sent with the next page request.
        private string pagingCookie = "";
        private int rowsReturned = 0;
        private int maxRows = 0;
        private int pageNumber = 1;
        // True if the server reports more records.
        private bool hasMoreRecords = false;

        // Maintain list of entity logical names.
        private BEB logicalNames = null;

        private static string fetchResultPath = "/envelope/body/fetchresponse/fetchresult";
        private static string resultSetPath = "/resultset";
        private static string resultPath = resultSetPath + "/result";

	}
}
