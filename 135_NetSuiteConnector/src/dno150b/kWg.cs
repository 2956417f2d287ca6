using System;
using System.Web;

namespace dno150b {
	/// <summary>
	/// This will provide the implementation of the execute command for any command that would like to execute a NetSuite Web Service.
	/// </summary>
	class kWg : kWo {
		protected internal kvi soapClient = null; //this is the SOAP instance we will use for talking to NetSuite.
		protected internal string textValue1 = "";
		protected internal string textValue2 = "";
		protected internal string textValue3 = "";
		protected internal kBd valueList = new kBd();
		protected internal kBc valueMap = new kBc();

		public kWg() {
			standardConnectionInfo = "";
			setAllowGenerateSchemaFiles(false);
		}

		/// <summary>
		/// This will assert that the given parameter exists and is not empty. 
		/// </summary>
		/// <param name="paramName"></param>
		public void validateParam(String paramName) {
			if (kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal(paramName))) {
				throw kvB.getNew("Core", "Specify a value for {0}", paramName);
			}
		}
		/// <summary>
		/// This will assert that the given parameter exists and is not empty. 
		/// </summary>
		/// <param name="paramName"></param>
		public void validateParam(String paramName, int index) {
			if (kJe.isNullOrEmpty(cmdProcessor.getParamVal(paramName, index)))
			{
				throw kvB.getNew("Core", "Specify a value for {0}", paramName);
			}
		}

		#region SOAP Request - Response
		/// <summary>
		/// Gets the URL being used for the web services. This will check for an invalid URL and will automatically add the https:// to the start of the URL.
		/// </summary>
		/// <returns></returns>
		public String getEndpoint() {
			string urlValue = cmdProcessor.getSingleParamVal("webservicesurl");

			if (urlValue.StartsWith("http://")) {
				throw kvB.getNew("Core", "An HTTPS URL must be used in order to connect to NetSuite Web Services.");
			}
			if (!urlValue.StartsWith("https://")) {
				urlValue = "https://" + urlValue;
			}
			if (urlValue.Substring(8).IndexOf('/') > 0) {
				throw kvB.getNew("Core", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.");
			}
			return urlValue;
		}
		/// <summary>
		/// Gets the URL to the primary web service implementation. 
		/// </summary>
		/// <returns></returns>
		public String getSoapURL() {
			string retVal = getEndpoint() + "/services/NetSuitePort_" + cmdProcessor.getSingleParamVal("version");
			return retVal;
		}

		/// <summary>
		/// Creates our HTTP communication machine so we can connect to NetSuite. 
		/// </summary>
		/// <returns></returns>
		protected internal kvc getHttpConnection() {
			koe cntrlblock = cmdProcessor.getControlBlock();
			cntrlblock.CopyFrom(cmdProcessor.getControl());

			cntrlblock.SetAttr("authscheme", "NONE");

			kvc conn = new kvc(cntrlblock);
			return conn;
		}

		/// <summary>
		/// Initializes the login connection values based on the given parameters.
		/// </summary>
		public void login() {
			login(true);
		}
		/// <summary>
		/// Will create a fresh connection to NetSuite using the configured authentication information. 
		/// </summary>
		/// <returns></returns>
		public void login(bool authenticate) {

			if (soapClient == null) {
				soapClient = new kvi(cmdProcessor);
			}
			soapClient.resetAuthentication();

			//Pull off any cookies that may be supplied.
			if (authenticate && !kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal("cookies"))) {
				String[] cookieStringArr = kJe.split(cmdProcessor.getSingleParamVal("cookies"), ';');

				for (int c = 0; c < cookieStringArr.Length; c++) {
					string cookie = cookieStringArr[c];

					//split this cookie to the name and the cookie
					if (cookie.IndexOf('=') == -1) {
						continue; //Must contain an equal sign to have a name and value.
					}
					string cookieName = cookie.Substring(0, cookie.IndexOf('='));
					string cookieValue = "";

					cookieValue = cookie.Substring(cookie.IndexOf('=') + 1);

					soapClient.setCookie(cookieName, cookieValue);
				}
			} else if (authenticate) {

				if (kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal("user")) || kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal("password")) || kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal("accountid"))) {
					throw kvB.getNew("Core", "Specify the user, password, and account Id to authenticate to NetSuite.");
				}

				string role = kJe.isNullOrEmpty(cmdProcessor.getSingleParamVal("roleid")) ? "" : "      <platformCore:role internalId=\"" + kJe.escapeXMLEntityChars(cmdProcessor.getSingleParamVal("roleid")) + "\"/>\r\n";
				string xmlStr = "    <platformMsgs:passport>\r\n" +
					"      <platformCore:email>{0}</platformCore:email>\r\n" +
					"      <platformCore:password>{1}</platformCore:password>\r\n" +
					"      <platformCore:account>{2}</platformCore:account>\r\n" +
					"{3}    </platformMsgs:passport>\r\n";
				soapClient.setHeaderSection(string.Format(xmlStr,
						kJe.escapeXMLEntityChars(cmdProcessor.getSingleParamVal("user")),
						kJe.escapeXMLEntityChars(cmdProcessor.getSingleParamVal("password")),
						kJe.escapeXMLEntityChars(cmdProcessor.getSingleParamVal("accountid")),
						role));
			}

			//Sets the various versioned namespaces.
			soapClient.setHeaderSectionNamespaces("platformMsgs", String.Format("urn:messages_{0}.platform.webservices.netsuite.com", cmdProcessor.getSingleParamVal("version")));
			soapClient.setHeaderSectionNamespaces("platformCore", String.Format("urn:core_{0}.platform.webservices.netsuite.com", cmdProcessor.getSingleParamVal("version")));
			soapClient.setHeaderSectionNamespaces("platformCommon", String.Format("urn:common_{0}.platform.webservices.netsuite.com", cmdProcessor.getSingleParamVal("version")));
		}

		/// <summary>
		/// Inspects a SOAP response for an error message and then unpacks the error message and returns it as a string.
		/// </summary>
		/// <param name="resp"></param>
		/// <returns></returns>
		public String unpackSoapError(String resp) {

			string retVal = "";
			try {
				eW respParser = new eW();
				respParser.loadXML(resp);

				//Start at the root of the document.
				respParser.setCurrentPath("");

				retVal = respParser.dump();

				if (respParser.pathExistsAbs("/Envelope/Body/Fault/detail/[1]/code")) {
					respParser.setCurrentPath("/Envelope/Body/Fault/detail/[1]/code");
					retVal = "Error Code: " + respParser.dump() + "\r\n" + retVal;
				}
			} catch (System.Exception) {
			}
			return retVal;
		}

		public static string getWebServicesDomain(string webservicesDomain, bool usesandbox) {
			String webservicesDomainTrim = "";
			if (webservicesDomain.Equals("webservices")) {
				if (usesandbox) {
					webservicesDomainTrim = "webservices.sandbox.netsuite.com";
				} else {
					webservicesDomainTrim = "webservices.netsuite.com";
				}
			}
			return webservicesDomainTrim;
		}
		#endregion

		#region Metadata Functionality
		/// <summary>
		/// This will take the given control block and log the given message.
		/// </summary>
		/// <param name="control"></param>
		/// <param name="msg"></param>
		/// <param name="verbosity"></param>
		protected internal static void logMsg(klN control, String msg, int verbosity) {
			try {
				if ((control != null) && (!kJe.isNullOrEmpty(control.getSingleParamVal("logfile")) && (!kJe.isNullOrEmpty(control.getSingleParamVal("verbosity"))) && kJe.intval(control.getSingleParamVal("verbosity"), 1) >= verbosity)) {
					kuW logger = kuW.getInstance(control.getSingleParamVal("logfile"));
					logger.logMsg(kJe.intval(control.getSingleParamVal("verbosity"), 1), msg);
				}
			} catch (System.Exception) {
			}
		}

		/// <summary>
		/// This executes the metadata generation step. The schema files for the configured version are read from the metadata folder,
		/// or downloaded from NetSuite and stored there when the folder holds none. Afterwards the metadata is loaded and the column types are resolved.
		/// </summary>
		/// <param name="control"></param>
		protected internal void getMetadata(klN control) {
			string LockingMetadataProcess = null;
			string nsVer = control.getSingleParamVal("version");
			bool useSandBox = kJe.boolval(cmdProcessor.getSingleParamVal("usesandbox"), false);
			bool throwExceptionOnFileWrite = true;
			if (!kJe.isNullOrEmpty(control.getSingleParamVal("exceptiononfilewrite"))) {
				throwExceptionOnFileWrite = kJe.boolval(control.getSingleParamVal("exceptiononfilewrite"), true);
			}
			string directoryPath = control.getSingleParamVal("netsuitemetadatafolder");
			if (kJe.isNullOrEmpty(directoryPath)) {
				throw kvB.getNew("Core", "NetsuiteMetadataFolder must be specified.");
			}
			if (!directoryPath.EndsWith(kBf.getDirectorySeperator()))
			{
				directoryPath += kBf.getDirectorySeperator();
			}
			if (useSandBox) {
				directoryPath += "sandbox_" + nsVer + kBf.getDirectorySeperator();
			} else {
				directoryPath += "production_" + nsVer + kBf.getDirectorySeperator();
			}

			kBe<String> metadataToLoad = kva.getLoadedVersions();
			bool releaseLockingMetadataProcess = false;
			try {
				System.Threading.Monitor.Enter(LockingMetadataProcess = metadataSemaphor, ref releaseLockingMetadataProcess);
				//Make sure the directory exists.
				try {
					if (!kJe.folderExists(directoryPath)) {
						kJe.createDirectoryIfNotExist(kJe.getBaseDirectory(directoryPath));
					}
				} catch (System.Exception e) {
					logMsg(control, "Encountered an error when attempting to create a directory at " + directoryPath + ".", 2);
					if (throwExceptionOnFileWrite) {
						throw new kJN(kJe.getErrorMessage(e));
					}
				}

				//Get the listing of files at this location.
				String[] locations = new String[0];
				try {
					locations = kJe.listFilesMatching(directoryPath, "*.xsd");
				} catch (System.Exception e) {
					logMsg(control, "Encountered an error when attempting to list files in " + directoryPath + ".", 2);
					if (throwExceptionOnFileWrite) {
						throw new kJN(kJe.getErrorMessage(e));
					}
				}

				//For each one of these endpoints we need to add the content to the metadata object.
				if (!metadataToLoad.Contains(useSandBox ? "sandbox" + nsVer : nsVer)) {
					if (locations.Length > 0) {//if we have locations, then lets just load those.
						for (int i = 0; i < locations.Length; i++) {
							String metadataStr = null;
							try {
								metadataStr = kJe.readStringFromFile(locations[i]);
							} catch (System.Exception e) {
								logMsg(control, "Encountered an error when attempting to read from file " + locations[i] + ".", 2);
								throw new kJN(kJe.getErrorMessage(e));
							}
							kva metadata = new kva(control, nsVer, useSandBox);
							metadata.analyzeMetadata(metadataStr, locations[i]);
						}
					} else {//We need to pull down the entire metadata.
						//== BEGIN - Performing the describe step of the initial request. Do NOT store this entire metadata to disk.
						kvc conn = getHttpConnection();
						string sandboxInfoUrl = string.Format("https://" + getWebServicesDomain("webservices", kJe.boolval(control.getSingleParamVal("usesandbox"), false)) + "/wsdl/v{0}_0/netsuite.wsdl", nsVer);
						kBd importLocations = new kBd();
						try {
							string responseText = conn.getResponseText(sandboxInfoUrl);
							if (responseText.Trim().StartsWith("<html>") || responseText.Contains("Not Found")) {
								throw new kJN(String.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", sandboxInfoUrl));
							}
							kvT analyzerHelper = new kvT(control);
							kBe<String> schemaEls = new kBe<string>();
							schemaEls.Add("/definitions/types/schema/import");
							analyzerHelper.analyzeNodes(responseText, schemaEls, null, false);
							kBd importNodes = analyzerHelper.getNodeAttrs();
							for (int i = 0; i < importNodes.getCount(); i++) {
								kWi testObj = (kWi)importNodes.getIndex(i);
								string schema = testObj.attrs.getSingleVal("schemaLocation");
								importLocations.Add(testObj.attrs.getSingleVal("schemaLocation"));
							}

						} catch (System.Exception e) {
							throw new kJN(kJe.getErrorMessage(e));
						} finally {
							if (!conn.isClosed()) {
								conn.close();
							}
						}
						//== END
						//Next we need to execute the entire set of calls to Analyze the metadata.
						kBc writeVals = new kBc();
						//Add the base platformCore:Record file.
						writeVals.put("base", "platformCore:Record");

						//Next loop over the remaining imports.

						for (int i = 0; i < importLocations.getCount(); i++) {
							kvc nsConn = getHttpConnection();//Instantiate a new connection each time.
							try
							{
								string versionedSchemaLoc = (string)importLocations.getIndex(i);
								if (!versionedSchemaLoc.EndsWith(".xsd")) {
									throw kvB.getNew("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", versionedSchemaLoc);
								}
								string result = nsConn.getResponseText(versionedSchemaLoc);

								//At this point we have our metadata. We need to store it in the user defined location.
								if (!kJe.isNullOrEmpty(directoryPath)) {//Only write the file if the user has defined a location.
									//Write to directory. The file is only written if it does not already exist.
									String baseUrl = versionedSchemaLoc.Substring(("http://" + getWebServicesDomain("webservices", kJe.boolval(cmdProcessor.getSingleParamVal("usesandbox"), false))).Length + 6).Replace("/", "_");
									string parentFolderPathForFile = kJe.getBaseDirectory(directoryPath);
									if (!parentFolderPathForFile.EndsWith(kBf.getDirectorySeperator())) {
										parentFolderPathForFile += kBf.getDirectorySeperator();
									}

									String[] searchResults = null;
									try {
										searchResults = kJe.listFilesMatching(parentFolderPathForFile, baseUrl);
									} catch (System.Exception e) {
										logMsg(control, "Encountered an error when attempting to list files in " + parentFolderPathForFile + ".", 2);
										throw new kJN(kJe.getErrorMessage(e));
									}
									if (searchResults.Length == 0) {
										baseUrl = parentFolderPathForFile + baseUrl;
										try {
											kJe.writeStringToFile(result, baseUrl);
										} catch (System.Exception e) {
											logMsg(control, "Encountered an error when attempting to write to file " + baseUrl + ".", 2);
											if (throwExceptionOnFileWrite) {
												throw new kJN(kJe.getErrorMessage(e));
											}
										}
									}
								}
								kva metadata = new kva(control, nsVer, useSandBox);
								metadata.analyzeMetadata(result, versionedSchemaLoc);
							} catch (System.Exception e) {
								throw new kJN(kJe.getErrorMessage(e));
							} finally {
								if (!nsConn.isClosed())
								{
									nsConn.close();
								}
							}
						}
					}
					//Now we need to load the metadata into memory.
					kva.loadMetadataIntoSession(useSandBox ? "sandbox" + nsVer : nsVer);
					kBc baseCols = new kva(control, nsVer, useSandBox).getBaseColumns();
					kBH baseColEnum = baseCols.keys();
					while (baseColEnum.hasMoreElements()) {
						string baseColKey = (string)baseColEnum.nextElement();
						describeColumnRecurse(baseCols, (kWJ)baseCols.get(baseColKey));
					}
				}
			} finally {
				if (releaseLockingMetadataProcess) {
					System.Threading.Monitor.Exit(LockingMetadataProcess);
				}
			}
		}

		/// <summary>
		/// This will recursively dig through all columns to get the metadata information.
		/// </summary>
		///  <param name="columns"></param>
		///  <param name="col"></param>
		protected internal void describeColumnRecurse(kBc columns, kWJ col) {
			//Since we intended to set the 'type' values. We will pass those values down to the child columns.
			//For example: Customer.MainAddress should have the same type.
			if ((col.dataType == null) && !col.datatypeName.Equals("")) {
				if (columns.ContainsKey(col.parentType + ":" + col.datatypeName)) {
					col.dataType = (kWJ)columns.get(col.parentType + ":" + col.datatypeName);
				} else {
					string s = "DescribeNativeLists";
					string s5 = "The type {0} for element {1} was not recognized.";
					object[] objList = new object[2];
					objList[0] = col.datatypeName;
					objList[1] = col.displayName;
					throw kvB.getNew(s, s5, objList);
				}
			}
			//Loop over any children to do the same thing.
			if (col is kWN) {
				kWN aggCol = (kWN)col;

				for (int i = 0; i < aggCol.cols.getCount(); i++) {
					kWJ childCol = (kWJ)aggCol.cols.getIndex(i);

					describeColumnRecurse(columns, childCol);
				}
			}
		}

		/// <summary>
		/// Checks the warning as error flag to see if warnings should be returned as errors.
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		protected internal bool getWarningAsError(klN control) {
			bool retVal;
			if (!kJe.isNullOrEmpty(control.getSingleParamVal("warningAsError"))) {
				retVal = kJe.boolval(control.getSingleParamVal("warningAsError"), false);
			} else {
				retVal = false;
			}
			return retVal;
		}

		/// <summary>
		/// Checks whether mandatory custom field validation should be disabled.
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		protected internal bool getDisableMandatoryCustomFieldValidation(klN control) {
			bool retVal;
			if (!kJe.isNullOrEmpty(control.getSingleParamVal("disableMandatoryCustomFieldValidation"))) {
				retVal = kJe.boolval(control.getSingleParamVal("disableMandatoryCustomFieldValidation"), false);
			} else {
				retVal = false;
			}
			return retVal;
		}
		/// <summary>
		/// Checks whether read-only fields should be ignored. Defaults to true.
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		protected internal bool getIgnoreReadOnlyFields(klN control) {
			bool retVal;
			if (!kJe.isNullOrEmpty(control.getSingleParamVal("ignoreReadOnlyFields"))) {
				retVal = kJe.boolval(control.getSingleParamVal("ignoreReadOnlyFields"), true);
			} else {
				retVal = true;
			}
			return retVal;
		}

		protected internal string getPreferences(klN control) {
			string retVal = "    <platformMsgs:preferences>\r\n      <platformMsgs:warningAsError>" + (getWarningAsError(control) ? "true" : "false") +
				"</platformMsgs:warningAsError>\r\n      <platformMsgs:disableMandatoryCustomFieldValidation>" + (getDisableMandatoryCustomFieldValidation(control) ? "true" : "false") +
				"</platformMsgs:disableMandatoryCustomFieldValidation>\r\n      <platformMsgs:ignoreReadOnlyFields>" + (getIgnoreReadOnlyFields(control) ? "true" : "false") +
				"</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";
			return retVal;
		}
		#endregion

		public static string standardConnectionInfo = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";

		private static string metadataSemaphor = "";
	}

	/// <summary>
	/// This command handles the addList functionality.
	/// </summary>
	class kWB : kWg, mk {

		/// <summary>
		/// Returns the rsb-info template so that the framework can add it to the list of returned data for Melmetro's User Interface.
		/// </summary>
		/// <returns></returns>
		public string getInfo() {
			string rsbInfo = "<rsb:info desc='Inserts a list of records.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry for a single record.'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + kWg.standardConnectionInfo + "</rsb:info>";
			return rsbInfo;
		}
		#region Executing The Command
		/// <summary>
		/// This method actually constructs the SOAP call and then executes it and checks for error messages.
		/// </summary>
		/// <param name="control"></param>
		public void executeCommand(klN control) {
			this.cmdProcessor = control;
			validateParam("webservicesurl");
			validateParam("record", 0);
			login();

			soapClient.setEndpoint(getSoapURL());
			soapClient.setOperation("addList");
			soapClient.setDefaultNS(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", control.getSingleParamVal("version")));

			string preferencesStr = soapClient.getHeaderSection();
			preferencesStr = preferencesStr + getPreferences(control);
			soapClient.setHeaderSection(preferencesStr);

			kTf xmlBlockBldr = new kTf();
			xmlBlockBldr.Append(String.Format("    <addList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", control.getSingleParamVal("version")));
			if (kJe.isNullOrEmpty(control.getSingleParamVal("accountid"))) {
				throw kvB.getNew("AddList", "An account must be specified in order to login to NetSuite.");
			}

			for (int c = 0; c < control.NumParamVal("record"); c++) {
				xmlBlockBldr.Append(control.getParamVal("record", c));
			}

			xmlBlockBldr.Append("    </addList>\r\n");

			soapClient.setBody(xmlBlockBldr.ToString());

			soapClient.setEndpoint(getSoapURL());
			String resp = soapClient.execute();

			//Parse the response to handle writing the output information.
			kvT mainParse = new kvT(control);
			bool pushErrors = false;
			if (!kJe.isNullOrEmpty(control.getSingleParamVal("pusherrors"))) {
				pushErrors = kJe.boolval(control.getSingleParamVal("pusherrors"), false);
				mainParse.setShowOutputErrors(pushErrors);
			}
			kBe<String> rowNodes = new kBe<String>();
			rowNodes.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse/baseref");
			kBe<String> errorMsgnodes = new kBe<String>();
			errorMsgnodes.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse/status/statusdetail");
			kBe<String> rowAttrs = new kBe<String>();
			rowAttrs.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse");
			mainParse.setRowAttrNodes(rowAttrs);
			mainParse.setErrorPathNodes(errorMsgnodes);
			mainParse.processStreamResponse(resp, rowNodes);
		}
		#endregion
	}
}
