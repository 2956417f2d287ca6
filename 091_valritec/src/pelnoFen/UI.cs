namespace pelnoFen {
	/// <summary>
	/// Reports a security token service address chosen by the request's authentication scheme: rg
	/// describes the operation's inputs and its stsurl output, and vd computes the address and
	/// writes it to the request.
	/// </summary>
	internal class swY : sna, iU {
		public string rg() {
			sri sb = new sri();
			sb.As("<rsb:info             desc='Get the address for security token services. This operation is used in Dynamics CRM 2011 with claim-based authentication and Dynamics CRM online version.'>");
			sb.As(snd.cmv);

			sb.As("<input name='user'    desc='Username to log in with.' source='mscrm2_user' />");
			sb.As("<input name='getOnlineSTS' desc='Get the sts url from online service.'/>");
			sb.As(snd.X);

			sb.As("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.As("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.As("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.As("");
			sb.As("<output name='stsurl'  desc='The address for security token service.' />");
			sb.As("</rsb:info>");

			string s = sb.ToString();
			return s;
		}

		/// <summary>
		/// Sends the user name as a form-encoded POST to the realm lookup endpoint and parses the
		/// reply. It returns the STSAuthUrl text only when a matching success entry is found under
		/// /RealmInfo. Any parse or lookup failure yields an empty string instead of an exception,
		/// and vd treats that as the cue to use its fixed fallback address.
		/// </summary>
		private string GetOnlineStsUrl(sUx request){
			string user = request.fv(sni.C);

			// An empty user fails here, before any network call is made.
			if(sKn.cV(user)){
				throw swc.S("CoreException","The user attribute is null or empty");
			}
			string httpResult = snd.B(W,(snc)null,"https://login.microsoftonline.com/GetUserRealm.srf","login="+System.Uri.EscapeDataString(user)+"&xml=1","application/x-www-form-urlencoded");
			Fc xu = new Fc();
			xu.uW(httpResult);
			string federationStsUrl="";
			try{
				xu.L("/RealmInfo");

				int sizeX=xu.y();
				
				// The scan stops at the first index where D(i) is "success" in any case and the
				// lowercased X(i) passes sKn.dt. The break ends the scan even if reading
				// STSAuthUrl then fails.
				for(int i=0;i<sizeX;i++){
					if(xu.D(i).ToLower().Equals("success") && sKn.dt((xu.X(i).ToLower()),false)){
						try{
							xu.L("/RealmInfo/STSAuthUrl");
							federationStsUrl=xu.Z();
						}catch(System.Exception){
							federationStsUrl="";
						}
						break;
					}
				}
			}catch(System.Exception){
				federationStsUrl="";
			}
			return federationStsUrl;
		}

		/// <summary>
		/// Picks the STS address by scheme. sni.OV and sni.Oe may do the realm lookup and then fall
		/// back to a fixed endpoint. sni.OT always uses a fixed endpoint. sni.eZ and sni.OC derive
		/// the address from W and cng through sna. Any other scheme throws.
		/// </summary>
		public void vd(sUx request) {
			string authScheme = swx.N(request.ni());

			string stsUrl="";

			// R runs before the scheme check, so it also runs for schemes that end in the
			// exception below.
			R(request);

			if(authScheme.Equals(sni.OV) || authScheme.Equals(sni.Oe)) {
				bool getOnlineSts=sKn.dt(request.fv("getOnlineSTS"),false);

				// The realm lookup runs only when sKn.dt accepts getOnlineSTS. Otherwise stsUrl
				// stays empty and the fallback below applies.
				if(getOnlineSts){
                    stsUrl=GetOnlineStsUrl(request);
				}
				// This fallback covers both a skipped lookup and a failed one, since
				// GetOnlineStsUrl returns an empty string on failure.
				if(sKn.cV(stsUrl)){
					stsUrl="https://login.microsoftonline.com/RST2.srf";
				}
			}else if(authScheme.Equals(sni.OT)){
				stsUrl="https://login.live.com/extSTS.srf";
			}else if(authScheme.Equals(sni.eZ) || authScheme.Equals(sni.OC)) {
				stsUrl=sna.L(W,sna.N(cng));
			}else{
                throw swc.S("GetSTSUrlException","The GetSTSUrl operation only works in Dynamics CRM 2011 claim-based authentication or Dynamics CRM Online.");
			}
			
			// Only the sni.eZ/sni.OC branch can reach here with an empty address, because every
			// other branch either sets a fixed URL or throws. In that case success is false and no
			// address field is written.
			if(sKn.cV(stsUrl)){
				request.Yi("success","false");
			}else{
				request.Yi("success","true");
				request.Yi(sni.X, stsUrl);
			}
			request.nW();
		}
	}
	
	/// <summary>
	/// Describes one entity. vd checks and stores the pricing precision, p sends a RetrieveEntity
	/// request for the named entity, and the raw response is handed to snr.u.
	/// </summary>
	internal class swJ : snr, iU {
		public string rg() {
			sri sb = new sri();
			sb.As("<rsb:info                    desc='Returns information about a specific entity and its columns in MSCRM.'>");
			sb.As(snd.cmw);
			sb.As("<input name='entityset'       />");
			sb.As("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.As("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.As("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.As("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.As("");
			sb.As(snd.T);
			sb.As("</rsb:info>");

			string s = sb.ToString();
			return s;
		}

		// metadata
		public void vd(sUx request) {
			R(request);
			string precision = request.fv(sni.p);

			// A missing precision stops the operation before any request, so snd.cmx keeps
			// whatever value it held before.
			if(sKn.cV(precision)){
				throw swc.S("DescribeEntityException","The PricingDecimalPrecision attribute is null or empty.");
			}
		  
			// snd.cmx is static, so this parsed precision is shared with later code. That includes
			// swK, which reads it when it computes the precision of non-Integer numeric
			// attributes.
			snd.cmx = sKn.co(precision);

			// p(request) is evaluated as an argument, so the request is sent and its response
			// received before snr.u runs.
			snr.u((srv) null,request,p(request));
		}

		/// <summary>
		/// Builds the DescribeEntity URL from cng, places the entity name (passed through snd.H)
		/// into the body template, prefixes the text produced by u from the sni.n input, and
		/// returns the raw response from snd.R.
		/// </summary>
		protected internal string p(sUx request) {
			string url = F(cng,"DescribeEntity");

			// string.Format fills only {0}, the LogicalName. The template must contain no other
			// braces, or Format would throw a FormatException.
			string body = string.Format(describeEntityBody,snd.H(request.fv(sni.h)));
			
			string response=snd.R(W,(snc)null,url,u(request.fv(sni.n))+body);
			
			return response;
		}

		/// <summary>
		/// The template closes soap:Envelope without opening it, so the text prepended in p must
		/// open the envelope and supply anything before the body.
		/// </summary>
		private static string describeEntityBody="\n"+
            "  <soap:Body>\n"+
            "      <web:Execute>\n"+
            "         <web:Request xsi:type=\"web:RetrieveEntityRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
            "            <web:MetadataId>00000000-0000-0000-0000-000000000000</web:MetadataId>\n"+
            "            <web:EntityItems>IncludeAttributes</web:EntityItems>\n"+
            "            <web:LogicalName>{0}</web:LogicalName>\n"+
            "            <web:RetrieveAsIfPublished>true</web:RetrieveAsIfPublished>\n"+
            "         </web:Request>\n"+
            "      </web:Execute>\n"+
            "   </soap:Body>\n"+
            "</soap:Envelope>";
    }

	/// <summary>
	/// Streaming handler for attribute metadata. B runs when an element starts and extends the path
	/// O. P runs when it ends, reads the collected text n into per-attribute fields, and trims O
	/// again. When an Attribute element closes, the gathered fields become one column and b clears
	/// them for the next attribute.
	/// </summary>
	internal sealed class swK : snw {	
		/// <summary>
		/// The pending halves of an option: optionValue holds a value seen before its label, and a
		/// non-null optionLabel holds a label seen before its value.
		/// </summary>
		private string optionValue = "";
		private string optionLabel = null;

		private string primaryKey = "";
		private string description = "";
		private string displayName = "";
		private string logicalName = "";
		private string lookupDescription = "";
		private string schemaName = "";
	
		private string attributeType ="";
		private string validForCreate ="";
		private string validForRead ="";
		private string validForUpdate ="";
		private string readOnly ="";
		private string entityLogicalName="";
		
		/// <summary>
		/// values collects one line per option or lookup target, in the form label, tab, value,
		/// newline. valueList collects the same labels joined by ", " for the description text.
		/// </summary>
		private sri values = new sri();
		private sri valueList = new sri();

		/// <summary>
		/// -1 marks a size, precision or length that this attribute never set.
		/// </summary>
		private int columnSize = -1;
		private int precision = -1;
		private int maxLength = -1;
		private string precisionSource = "";

		private string maxValue = "";
		private string minValue = "";

		private string optionElement = "";

		private string attributeOf ="";

		/// <summary>
		/// Clears per-attribute state after each Attribute closes. primaryKey, optionValue and
		/// optionLabel are left as they are, so primaryKey survives until Attributes closes and
		/// uses it.
		/// </summary>
		private void b() {
			description = "";
			displayName ="";
			logicalName="";
			lookupDescription = "";	
			schemaName="";
			
			attributeType="";
			validForCreate ="";
			validForRead="";
			validForUpdate ="";
			readOnly = "";
			entityLogicalName="";

			values = new sri();
			valueList = new sri();
			columnSize = -1;
			precision = -1;
			maxLength = -1;
			precisionSource = "";

			maxValue = "";
			minValue = "";
	
			optionElement = "";
			attributeOf = "";
		}

		/// <summary>
		/// Path tracking is switched on only by an Attributes or PrimaryKey start tag. Elements
		/// outside those never extend O and are ignored by P.
		/// </summary>
		public override void B(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
			if(elementName.Equals("Attributes")) {
				((snn)this).o = true;
			}
			if(elementName.Equals("PrimaryKey")) {
				((snn)this).o = true;
			}
			
			if(((snn)this).o) {
				// The same a() is applied in P's finally block, so the length trimmed there
				// matches what was appended here.
				elementName = a(elementName);
				O.As("/").As(elementName);
				// The option element name depends on attributeType, so AttributeType/Value must
				// close before Options opens. For a Status attribute, labels are then matched
				// under /Attributes/Attribute/Options/StatusOption.
				if(elementName.Equals("Options")) {
					optionElement = "Option";

					if(attributeType.Equals("Status")){
						optionElement = "StatusOption";
					}

					if(attributeType.Equals("State")){
						optionElement = "StateOption";
					}
				}
			}
		}

		public override void P(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
		
			if(((snn)this).o) {
				try{
					// Closing PrimaryKey records the key and turns tracking off, so nothing more
					// is read until the next Attributes or PrimaryKey start tag.
					if(elementName.Equals("PrimaryKey")) {
						primaryKey = n.ToString();

						((snn)this).o = false;
					}
					// base.o here is a keyed collection, distinct from the flag reached through
					// the snn cast. The key column is marked only if PrimaryKey closed before
					// Attributes did.
					if(elementName.Equals("Attributes")) {
						if(!sKn.cV(primaryKey)){
							if(base.o.ContainsKey(primaryKey)) {
								snL sL = (snL)base.o.S(primaryKey);

								sL.D = "true";
							}
						}

						((snn)this).o = false;
					}
				
					if(elementName.Equals("EntityLogicalName")) {
						entityLogicalName=n.ToString();
					}
					if(elementName.Equals("LogicalName")) {
						logicalName = n.ToString();
					}
					if(elementName.Equals("SchemaName")) {
						schemaName = n.ToString();
					}
					if(elementName.Equals("ValidForCreate")) {
						validForCreate=n.ToString();
					}
					if(elementName.Equals("ValidForRead")) {
						validForRead=n.ToString();
					}
					if(elementName.Equals("ValidForUpdate")) {
						validForUpdate=n.ToString();
					}

					if(elementName.Equals("Precision")) {
						precision=sKn.co(n.ToString());
					}
					if(elementName.Equals("PrecisionSource")) {
						precisionSource=n.ToString();
					}
					if(elementName.Equals("MaxValue")) {
						maxValue=n.ToString();
					}
					if(elementName.Equals("MinValue")) {
						minValue=n.ToString();
					}
					// MaxLength is kept only for Memo and String, so this too relies on
					// attributeType already being set for this attribute.
					if(elementName.Equals("MaxLength")&&(attributeType.Equals("Memo") || attributeType.Equals("String"))) {
						maxLength=sKn.co(n.ToString());
					}
					// Full-path matches keep same-named Label or Value elements elsewhere in the
					// attribute from being taken as the type, description or display name.
					if(O.ToString().Equals("/Attributes/Attribute/AttributeType/Value")) {
						attributeType=n.ToString();
					}
					if(O.ToString().Equals("/Attributes/Attribute/Description/UserLocLabel/Label")) {
						description=n.ToString();
					}
					if(O.ToString().Equals("/Attributes/Attribute/DisplayName/UserLocLabel/Label")) {
						displayName=n.ToString();
					}
					// Each lookup target adds a line. For example, targets systemuser and team
					// give valueList "systemuser, team" and values "systemuser\nteam\n".
					if(elementName.Equals("Target")) {
						if(attributeType.Equals("Owner")||attributeType.Equals("Lookup")||attributeType.Equals("Customer")) {
							if(valueList.a() > 0) {
								valueList.As(", ");
							}
							valueList.As(n.ToString());
						
							values.As(n.ToString());
							values.As("\n");
						}
					}
					if(O.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/Label/UserLocLabel/Label"))
					{
						if(valueList.a() >0) {
							valueList.As(", ");
						}
						valueList.As(n.ToString());
						
						// Whichever of the value and label comes first is held until the other arrives, giving
						// label, tab, value.
						if(sKn.cV(optionValue)) {
							optionLabel=n.ToString();
						}
						else {
							values.As(n.ToString());
							values.As("\t");
							values.As(optionValue);
							optionValue="";
						}
					}
				
					// A value arriving after its label completes the pair at once. Otherwise the
					// value waits in optionValue for the label.
					if(O.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/Value")) {
						if(optionLabel!=null) {
							values.As(optionLabel);
							values.As("\t");
							values.As(n.ToString());
							optionLabel=null;
						}
						else {
							optionValue=n.ToString();
						}
					}
			
					// Closing an option ends its line. A label Active with value 0 gives
					// "Active\t0\n".
					if(O.ToString().Equals("/Attributes/Attribute/Options/"+optionElement)) {
						// A label still held because its option had no value is written with an empty value.
						if(optionLabel!=null) {
							values.As(optionLabel);
							values.As("\t");
							optionLabel=null;
						}
						values.As("\n");
					}

					// For Status attributes the option's State text is appended as an extra
					// tab-separated field on the current option line, before the newline written
					// when the option closes.
					if(O.ToString().Equals("/Attributes/Attribute/Options/"+optionElement+"/State")) {
						if(attributeType.Equals("Status")){
							values.As("\t");
							values.As(n.ToString());
						}
					}
					if(elementName.Equals("AttributeOf")) {
						attributeOf = n.ToString();
					}
					if(elementName.Equals("Attribute")) {
                        // When srh.R reports the two names as not matching, schemaName is replaced
                        // by logicalName, so the column name below comes from logicalName.
                        bool sameName=srh.R(logicalName,schemaName);
						if(!sameName) {
							schemaName = logicalName;
						}

						// An attribute is read-only only when both create and update are exactly
						// "false". For example, create "false" with update "true" gives "false",
						// and a missing value (empty) also gives "false".
						readOnly = validForCreate.Equals("false")&&validForUpdate.Equals("false")?"true":"false";
					
						// All four numeric types get a columnSize from E. Integer skips c, so its
						// precision stays as parsed, or -1 if none was seen.
						if(attributeType.Equals("Money") || attributeType.Equals("Decimal") || attributeType.Equals("Float") || attributeType.Equals("Integer")) {
							if(!attributeType.Equals("Integer")){
								precision = c(precision, snd.cmx, precisionSource);
							}

							columnSize = E(maxValue,minValue,precision);
						}
						if(attributeType.Equals("UniqueIdentifier") || attributeType.Equals("PrimaryKey")) {
							maxLength = snd.v;
						}else if(attributeType.Equals("Status")) {
							maxLength = snd.cna;
						}else if(attributeType.Equals("State")) {
							maxLength = snd.cnb;
						}
						if(attributeType.Equals("Owner")||attributeType.Equals("Lookup")||attributeType.Equals("Customer")) {
							// With schemaName ownerid and targets systemuser and team, this reads
							// "The ownerid_LogicalName column should have one of the following
							// values (systemuser, team)."
							lookupDescription = string.Format("The {0} column should have one of the following values ({1}).", schemaName + "_LogicalName", valueList.ToString());
						}else if(attributeType.Equals("Picklist")||attributeType.Equals("Status")||attributeType.Equals("State")){
							// The sentence is appended after a space, so an attribute with no
							// description gets a leading space.
							description = description+" "+string.Format("The {0} column should have one of the following values ({1}).", schemaName, valueList.ToString());
						}

						// Attributes not readable are dropped, though b still clears their state
						// below.
						if(validForRead.Equals("true")) {
							if(entityLogicalName.ToLower().Equals("userquery")||entityLogicalName.Equals("savedquery")){
								if(logicalName.ToLower().Equals("returnedtypecode")){
									attributeType="String";
									maxLength = snd.cmy;
								}
							}

							// Plain attributes go through L along with primaryKey. An attribute
							// carrying AttributeOf becomes an snL stored in w under its
							// logicalName, with "false" in the third position and r set to the
							// parent name.
							if(sKn.cV(attributeOf)){
								L(entityLogicalName,readOnly,logicalName,schemaName,attributeType,description,displayName,columnSize,precision,maxLength,values.ToString(),lookupDescription,primaryKey);
							}else{
								snL sL = new snL(entityLogicalName,readOnly,"false",logicalName,schemaName,attributeType,description,displayName,columnSize,precision,maxLength,values.ToString());
								sL.r = attributeOf;
								w.E(logicalName,sL);
							}
						}
						b();
					}
				} catch(System.Exception ex) {
					D.As(sKn.Pt(ex));
					if(elementName.Equals("Attribute")) {
						b();
					}
				} finally {
					// O drops this element's "/name". For /Attributes/Attribute/LogicalName the
					// length kept is 33 - 12 = 21, which leaves /Attributes/Attribute. n is
					// renewed so text does not carry into the next element.
					elementName = a(elementName);
					int length = O.a()-(elementName.Length+1);
					O.I(length); 
					n = new sri();
				}		
			}
		}
	}

	/// <summary>
	/// Lists entity names. vd sends a RetrieveAllEntities request and hands the response to M.
	/// While it is parsed, the P and B overrides route each element to HandleElement, which writes
	/// one row per included entity into the stored request.
	/// </summary>
	internal class swO : sna, iU {
		private static string retrieveAllEntitiesBody="\n"+
		"  <soap:Body>\n"+
		"    <Execute\n"+
		"    xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\"\n"+
		"    xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
		"      <request i:type=\"a:RetrieveAllEntitiesRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n"+
		"        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n"+
		"          <a:KeyValuePairOfstringanyType>\n"+
		"            <b:key>EntityFilters</b:key>\n"+
		"            <b:value i:type=\"c:EntityFilters\" xmlns:c=\"http://schemas.microsoft.com/xrm/2011/Metadata\">Entity</b:value>\n"+
		"          </a:KeyValuePairOfstringanyType>\n"+
		"          <a:KeyValuePairOfstringanyType>\n"+
		"            <b:key>RetrieveAsIfPublished</b:key>\n"+
		"            <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n"+
		"          </a:KeyValuePairOfstringanyType>\n"+
		"        </a:Parameters>\n"+
		"        <a:RequestId i:nil=\"true\"/>\n"+
		"        <a:RequestName>RetrieveAllEntities</a:RequestName>\n"+
		"      </request>\n"+
		"    </Execute>\n"+
		"  </soap:Body>\n"+
		"</soap:Envelope>"
		;

		/// <summary>
		/// The paths are lowercase because HandleElement compares them against the lowercased
		/// current path.
		/// </summary>
		private static string resultsPath = "/envelope/body/executeresponse/executeresult/results/keyvaluepairofstringanytype";
		private static string keyPath = resultsPath + "/key";
		private static string entityMetadataPath = resultsPath + "/value/entitymetadata";
		private static string schemaNamePath = entityMetadataPath + "/schemaname";
		private static string logicalNamePath = entityMetadataPath + "/logicalname";
		private static string legacyMetadataPath = "/envelope/body/executeresponse/response/crmmetadata/crmmetadata";
		/// <summary>
		/// The display name path lies under a different branch from the entity metadata paths, so
		/// its text is written directly whenever n is on.
		/// </summary>
		private static string displayNamePath = legacyMetadataPath + "/displayname/loclabels/loclabel/label";

		/// <summary>
		/// Set in vd before the request so the parse handlers, which have no request parameter, can
		/// write rows to it.
		/// </summary>
		private sUx entityOutput = null;

		//ignoreTableslist
		private static string[] ignoredTables = {
			"authorizationserver",
			"businessprocessflowinstance",
			"calendarrule",
			"complexcontrol",
			"imagedescriptor",
			"integrationstatus",
			"multientitysearch",
			"multientitysearchentities",
			"partnerapplication",
			"postregarding",
			"postrole",
			"sqlencryptionaudit",
			"systemapplicationmetadata",
			"traceassociation",
			"traceregarding",
			"userapplicationmetadata"
		};
		
		//ignoreColumniteratortableslist
		private static string[] ignoredColumnIteratorTables = {
			"lookupmapping",
			"organizationui",
			"principalattributeaccessmap",
			"principalentitymap",
			"principalobjectaccessreadsnapshot",
			"recordcountsnapshot",
			"rollupjob",
			"subscription",
			"subscriptionclients",
 			"subscriptionmanuallytrackedobject",
 			"subscriptionsyncinfo",
 			"subscriptiontrackingdeletedobject",
 			"teamtemplate",
 			"workflowwaitsubscription"
		};
		
		public string rg() {
			sri sb = new sri();
			sb.As("<rsb:info                    desc='Returns the names of all entities in MSCRM.'>");
			sb.As(snd.cmw);
		
			sb.As("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			sb.As("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			sb.As("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			sb.As("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
			sb.As("");
			
			sb.As("<output name=entityset        desc='The entity set that contains the entity.' />");
			sb.As("</rsb:info>");

			string s = sb.ToString();
			return s;
		}

		//tableinfo
		public void vd(sUx request) {
			// This must be set before ListTables, since rows are written while the response is
			// being parsed.
			entityOutput = request;

			R(request);

			ListTables(request);

			I("ListTablesException");
		}

		private void ListTables(sUx request) {
			string url = sna.N(cng);
			string body = retrieveAllEntitiesBody;
			
			// base.O chooses between the sna.j call and a snd.R call prefixed with w(...). Either
			// way the response text goes to M.
			if(base.O) {
				M(sna.j(W,url,sna.I("Execute",false),body));
			}else{
				M(snd.R(W,(snc)null,url,w(request.fv(sni.n),"Execute",url,false)+body));
			}
		}

		private string schemaName = "";
		private string logicalName = "";

		/// <summary>
		/// cou records that the results element has started. n is on while inside a result whose
		/// key is EntityMetadata.
		/// </summary>
		internal bool cou=false;
        internal bool n=false;

		/// <summary>
		/// At an end tag the handler runs before base.P. At a start tag (B) the order is reversed.
		/// Only the first parse error is kept in base.Y.
		/// </summary>
		public override void P(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
			try{
				X(cne.ToString(),e,cnf.ToString());
				base.P(namespaceUri,elementName,qualifiedName,isEmpty);
			}catch(System.Exception ex) {
				if(sKn.cV(base.Y)){
					base.Y = sKn.dA("The XML could not be parsed: {0}",sKn.Pt(ex));
				}
			}
		}

		public override void B(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
			try{
				base.B(namespaceUri,elementName,qualifiedName,isEmpty);
				X(cne.ToString(),e);
			}catch(System.Exception ex) {
				if(sKn.cV(base.Y)){
					base.Y = sKn.dA("The XML could not be parsed: {0}",sKn.Pt(ex));
				}
			}
		}

		protected internal void X(string path, string elementName, string text) {
			HandleElement(path,elementName,text);
		}
		
		/// <summary>
		/// Works as a small state machine. A key of EntityMetadata switches n on, and closing the
		/// results element switches it off. In between, the names are gathered and a row is written
		/// when entitymetadata closes.
		/// </summary>
		private void HandleElement(string path, string elementName, string text){
			string lowerPath=path.ToLower();

			if(lowerPath.Equals(keyPath) && text.Equals("EntityMetadata")) {
                n=true;
			}else if(lowerPath.Equals(resultsPath)) {
				n=false;
			}else {
				if(n) {
					if(lowerPath.Equals(schemaNamePath)) {
						schemaName = text;
					}else if(lowerPath.Equals(logicalNamePath)) {
						logicalName = text;
					}else if(lowerPath.Equals(displayNamePath)) {
						entityOutput.Yi(sni.B,text);
					}else if(lowerPath.Equals(entityMetadataPath)) {
						// For schema Account and logical account the lowercase names match, so
						// Account is written. If they differ, the logical name is written instead.
						if(IsIncluded(logicalName)){
							if(schemaName.ToLower().Equals(logicalName.ToLower())){
								entityOutput.Yi(sni.h,schemaName);
							}else {
								entityOutput.Yi(sni.h,logicalName);
							}

							entityOutput.nW();
		
							// The names are cleared only after a written row. An excluded entity's
							// names stay until the next entity's elements overwrite them.
							schemaName = "";
							logicalName = "";
						}
					}
				}
			}

			// Reaching the sni.en path before any results element started marks the parse as
			// failed.
			if(lowerPath.Equals((sni.en)) && !cou) {
				base.Y = "Parse XML failed.";
			}	
		}
		
		protected internal void X(string path, string elementName) {
			if(path.ToLower().Equals(resultsPath)) {
				cou=true;
			}
		}

		/// <summary>
		/// Checks the name against both lists with srh.R. For example, rollupjob is excluded
		/// through the second list, and a name found in neither list is included.
		/// </summary>
		private bool IsIncluded(string tableName) {
			for(int i=0;i<ignoredTables.Length;++i){
				if(srh.R(tableName,ignoredTables[i])){
					return false;
				}			
			}

			for(int i=0;i<ignoredColumnIteratorTables.Length;++i){
				if(srh.R(tableName,ignoredColumnIteratorTables[i])){
					return false;
				}			
			}

			return true;
		}
	}
	
	/// <summary>
	/// Signs in with user name and password through a discovery address and writes the resulting
	/// values to the request. vd validates inputs and sets cng and W, Authenticate picks the target
	/// i, and Login fills b, M and o.
	/// </summary>
	internal class swG: swx, iU {
		/// <summary>
		/// nx builds the login request for i, the request is sent with snd.R, and nx then parses
		/// the response. Its U, D and p values become the fields that vd writes out.
		/// </summary>
		private void Login(string user, string password) {
			snx nx = new snx();
			
			string request = nx.u(user,password,GetDiscoveryUrl(cng),i,false);
			
			string response=snd.R(((snd)this).W,(snc)null,i,request);
			
			nx.b(response,false);
			
			b = nx.U;
			M = nx.D;
			o = nx.p;
		}

		/// <summary>
		/// Inputs are checked in order (URL, then user, then password), so the first missing one is
		/// the one reported.
		/// </summary>
		public void vd(sUx request) {
		    R(request);
			
		    string url = request.fv(sni.O);

		    if(sKn.cV(url)) {
                throw swc.S("CoreException","The URL attribute is null or empty.");
		    }
			
		    cng = swx.w(swx.T(request.fv(sni.O),request.fv(sni.F)),url);

		    string user = request.fv(sni.C);
		    string password = request.fv(sni.r);


			if(sKn.cV(user)){
				throw swc.S("CoreException","The user attribute is null or empty");
			}

			if(sKn.cV(password)){
				throw swc.S("CoreException","The password attribute is null or empty");
			}

			string[] settings = snd.N();
			// settings must have at least two entries, or this indexing throws.
			W = settings[1];

			Authenticate(((snd)this).W,user,password);

		    request.Yi(sni.eK,l);
		    request.Yi(sni.eC,M);
		    request.Yi(sni.eX,W);
		    request.Yi(sni.eO,b);
		    request.Yi(sni.er,o);
		    request.nW();
		}
		
		/// <summary>
		/// Matching is a case-insensitive substring test. A host containing crm4.dynamics.com maps
		/// to the crm4 discovery host, which is not shadowed by the first test because
		/// "crm4.dynamics.com" does not contain "crm.dynamics.com". Any other host gets the
		/// discovery path appended. s must not be null.
		/// </summary>
		private string GetDiscoveryUrl(string s){
			if(s.ToLower().IndexOf("crm.dynamics.com")!= -1){
				return "https://disco.crm.dynamics.com/XRMServices/2011/Discovery.svc";
			}
			else if(s.ToLower().IndexOf("crm4.dynamics.com")!= -1){
				return "https://disco.crm4.dynamics.com/XRMServices/2011/Discovery.svc";
			}
			else if(s.ToLower().IndexOf("crm5.dynamics.com")!= -1){
				return "https://disco.crm5.dynamics.com/XRMServices/2011/Discovery.svc";
			}else{
				return s+"/XRMServices/2011/Discovery.svc";
			}
		}

		private void Authenticate(sdn settings, string user, string password) {
			// A configured sni.X address takes priority. Only when it is empty is the address
			// derived from cng.
			i = settings.GetAttr(sni.X);

			if(sKn.cV(i)) {
				i = sna.L(settings,sna.N(cng));
			}
			
			Login(user,password);
		}
	}
	
	/// <summary>
	/// Signs in through SPNEGO rather than a direct login request and writes the same five output
	/// fields as swG. The target value W is taken from the returned data.
	/// </summary>
	internal class swF : swx, iU {
		/// <summary>
		/// Builds an sEc client from the request's settings with the user, password and authscheme
		/// none, applies each internalconfig entry, and obtains the data b. b must split on ";"
		/// into exactly five parts, and the fourth becomes W.
		/// </summary>
		private void LoginWithSpnego(sUx request, string user, string password) {
			sEc client = null;
			try{
				string url = cng+"/XRMServices/2011/Organization.svc";

				string logFile = request.fv(sni.Tl);
				int verbosity = sKn.c(request.fv(sni.TZ),0);

				sdn settings=request.no();
				sKn.j(request.ni(),settings,false);
				
				// These are set after sKn.j has applied the request's settings, so they take
				// effect over anything copied there.
				settings.SetAttr("user",user);
				settings.SetAttr("password",password);
				settings.SetAttr("authscheme","none");

				client = new sEc(settings);

				client.G("application/soap+xml");
				client.K(url);
   			
				for(int i=0;i<request.fr("internalconfig");++i){
					client.p(request.YJ("internalconfig",i));
				}

				if(sKn.cV(request.fv(""))) {
					b = client.p("SpnegoSecurityData");
				}else{
					sEc temp = new sEc(request.ni());
					temp.u();
	
					b = temp.I();

					temp.b();
				}

                string recordFile=request.fv("RecordToFile");

				if(!sKn.cV(recordFile)) {
					sKn.N(b,recordFile);
				}
					
				// The log line is written only with verbosity 3 or more and a log file present.
				if(verbosity >= 3 && logFile != null) {
					string connectionId = request.fv("connectionid");
					sJm.D(logFile).O(3,"[Connection: "+connectionId+"] SPNEGO data received.");
				}
				
				// For example, "a;b;c;d;e" gives W = "d", while four or six parts throw.
				string[] parts = sKn.dO(b,";");
				
				bool unexpected=parts.Length != 5;
				if(unexpected){
					throw swc.S("CoreException","Failed to login CRM Server: unexpected SPNEGO response. This can be caused by invalid connection settings.");
				}

				W = parts[3];
			}catch(System.Exception ex){
				throw swc.S("CoreException","Failed to login CRM Server: {0}",sKn.Pt(ex));
			}finally {
		        // client is still null if the failure came before it was constructed, and then
		        // nothing needs closing.
		        bool hasClient = client != null;
				if(hasClient) {
					client.b();
				}
			}
		}

		public void vd(sUx request) {
		    R(request);
			
		    string url = request.fv(sni.O);

		    if(sKn.cV(url)) {
				throw swc.S("CoreException","The URL attribute is null or empty.");
		    }
			
		    cng = swx.w(swx.T(request.fv(sni.O),request.fv(sni.F)),url);
			
			string user = request.fv(sni.C);
			string password = request.fv(sni.r);
			
			if(sKn.cV(user)) {
				throw swc.S("CoreException","The user attribute is null or empty");
			}
			
			if(sKn.cV(password)){
				throw swc.S("CoreException","The password attribute is null or empty");
			}

			string[] settings = snd.N();
			// This value of W is replaced by parts[3] once LoginWithSpnego succeeds.
			W = settings[1];

			LoginWithSpnego(request,user,password);
		
		    request.Yi(sni.eK,l);
		    request.Yi(sni.eC,M);
		    request.Yi(sni.eX,W);
		    request.Yi(sni.eO,b);
		    request.Yi(sni.er,o);
		    request.nW();
		}
	}
}
