/*
 * Builds the SOAP XML that the 2011 XRM organization and discovery contracts expect, sends it over
 * a connection and reads the replies. BuildProperties reads parallel name, type and value inputs,
 * and FormatProperty with ResolveValue turns each entry into a typed key/value pair. The results
 * go inside template G, and ExecuteMultiple or RetrieveMultiple bodies are added after the header
 * that w builds from template K. Other members find the token service URL through the service WSDL
 * and its import, fetch URLs, validate a new GUID, and turn a describe-entity response into column
 * entries.
 */
using System;
using System.Data;
using System.Data.Odbc;

namespace ralriRen
{
    internal class BPk : BPd
    {
        /// <summary>
        /// Uses the unsuffixed name, type and value keys. The result is the pairs' XML joined
        /// together, ready for placeholder {1} of template G.
        /// </summary>
        protected internal static string g(BuM request)
        {
			string output = BuildProperties(request, InputNames.xE, InputNames.xO, InputNames.xu);
            return output;
        }

        /// <summary>
        /// Same as g, but each key gets ":" plus the suffix. For example, suffix "2" reads the name
        /// key as InputNames.xE + ":2".
        /// </summary>
        protected internal static string T(BuM request, string suffix)
        {
            string output = BuildProperties(request, InputNames.xE + ":" + suffix, InputNames.xO + ":" + suffix, InputNames.xu + ":" + suffix);
            return output;
        }

        /// <summary>
        /// Works in two passes. Example: entries typed string, lookup and integer give the string
        /// and integer pairs in the first loop. The lookup entry is stored with its index 1 and is
        /// emitted in the second loop, so these reference-like types always follow the plain ones.
        /// </summary>
        private static string BuildProperties(BuM request, string nameKey, string typeKey, string valueKey)
        {
			int count = request.bN(nameKey);
			// The three keys must give equal, non-zero counts from bN. For example, 2 names, 2
			// types and 1 value throw the CoreException below.
			if (count != 0 && count == request.bN(typeKey) && count == request.bN(valueKey)) {
			} else {
				throw Bni.i("CoreException", "The number of PropertyName, PropertyType, and PropertyValue attributes are not equal or not specified.");
			}
			string result = "";
			string type = "";
            string name = "";
            string value = "";
			BVw deferredNames = new BVw();
			BVw deferredIndexes = new BVw();
			int index = 0;
			for (; index < count; index += 1)	{
				name = request.mr(nameKey, index);
				// The type is lowercased, so "Lookup" and "lookup" are treated the same in the
				// checks that follow.
				type = request.mr(typeKey, index).ToLower();
				// The null flag is read from "null:" plus the bare name, without any suffix, and
				// defaults to false. When it is set, the value goes on as null to FormatProperty.
				if (BYn.Sr(request.bQ("null:" + name), false))	{
					value = null;
				} else {
					value = request.mr(valueKey, index);
				}
				if (!BYn.kj(name) && !BYn.kj(type))	{
				} else {
					throw Bni.i("CoreException", "The PropertyName or PropertyType is null or empty");
				}
				// Entries typed owner, customer, lookup, partylist or calendarrules only have
				// their name and index recorded here. The value and logical name for these entries
				// come from BPd.K or BPd.M in the second loop.
				if (!type.Equals("owner") && !type.Equals("customer") && !type.Equals("lookup") && !type.Equals("partylist") && !type.Equals("calendarrules"))	{
					result = result + FormatProperty(name, type, value, null);
				} else {
					deferredNames.Add(name);
					deferredIndexes.Add(index);
				}
			}
			string deferredName = "";
			string baseName = "";
			string deferredType = "";
			string[] pair = null;
			for (index = 0; index < deferredNames.g(); index += 1)	{
				deferredName = (string)deferredNames.n(index);
				// Names for which BYn.kj holds are skipped and add nothing to the result.
				if (BYn.kj(deferredName)) {
					continue;
				}
				baseName = "";
				// The type is read again from the saved original index, because the deferred lists
				// hold only names and indexes.
				deferredType = request.mr(typeKey, (int)deferredIndexes.n(index)).ToLower();
				// The suffixes are tested in the order Wh, WO, Wf, Wi, WY, Wj, and the first match
				// wins. If none matches, baseName stays "".
				if (deferredName.EndsWith(InputNames.Wh))	{
					baseName = BPd.d(deferredName, InputNames.Wh);
				} else if (deferredName.EndsWith(InputNames.WO))	{
					baseName = BPd.d(deferredName, InputNames.WO);
				} else if (deferredName.EndsWith(InputNames.Wf))	{
					baseName = BPd.d(deferredName, InputNames.Wf);
				} else if (deferredName.EndsWith(InputNames.Wi))	{
					baseName = BPd.d(deferredName, InputNames.Wi);
				} else if (deferredName.EndsWith(InputNames.WY))	{
					baseName = BPd.d(deferredName, InputNames.WY);
				} else if (deferredName.EndsWith(InputNames.Wj))	{
					baseName = BPd.d(deferredName, InputNames.Wj);
				}
				// BPd.T(request) chooses between BPd.K and BPd.M. Only BPd.M also receives
				// valueKey.
				if (!BPd.T(request))	{
					pair = BPd.K(request, baseName, deferredNames, deferredIndexes, deferredType);
				} else {
					pair = BPd.M(request, baseName, deferredNames, deferredIndexes, deferredType, valueKey);
				}
				// The base name becomes the key. pair[0] is passed as the value and pair[1] as the
				// logical name.
				result = result + FormatProperty(baseName, deferredType, pair[0], pair[1]);
			}
            string output = result;
            return output;
        }

        /// <summary>
        /// Maps a lowercased type name to an xsi type, a namespace and the element content. Several
        /// names are renamed: bigint becomes long, integer becomes int, entityname and memo become
        /// string, and picklist and status become OptionSetValue. The final check on ns raises
        /// "could not be resolved" for a type name that matches no branch.
        /// </summary>
        private static string[] ResolveValue(string name, string type, string value, string logicalName)
        {
            // The type is lowercased again here because c passes paramtype exactly as it was
            // given.
            string xmlType = type.ToLower();
			string ns = "";
            string content = value;
            string propertyName = name;
            if (xmlType.Equals("bigint"))	{
				xmlType = "long";
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("boolean"))	{
                if (content != null)	{
                    content = content.ToLower();
                }
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("calendarrules"))	{
				ns = "";
			} else if (xmlType.Equals("datetime"))	{
				ns = "http://www.w3.org/2001/XMLSchema";
				xmlType = "dateTime";
				if (!BYn.kj(content))	{
					try {
						// A date is rewritten through BYH in the BPd.u format with "Z" appended.
						// Any parse error becomes a CoreException that names the original content.
						BYH date = BYH.H(content, false, true);
						content = date.B(BPd.u, true) + "Z";
					} catch (Exception) {
						throw Bni.i("CoreException", "{0} could not be parsed to a datetime.", content);
					}
				}
			} else if (xmlType.Equals("decimal"))	{
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("double"))	{
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("entityname"))	{
				xmlType = "string";
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("integer"))	{
				xmlType = "int";
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("lookup") || xmlType.Equals("owner") || xmlType.Equals("customer")) {
				ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
				// Owner and customer need both the id and the logical name, or neither, as judged
				// by BYn.kj. A plain lookup does not enforce this.
				if ((xmlType.Equals("owner") || xmlType.Equals("customer")) && ((BYn.kj(value) && !BYn.kj(logicalName)) || (!BYn.kj(value) && BYn.kj(logicalName)))) {
					throw Bni.i("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", propertyName);
				}
				// The content becomes Id and LogicalName child elements. Either one is written as
				// a nil element when it is missing.
				if (BYn.kj(value)) {
					content = "<b:Id nil=\"true\"/>";
				} else {
					content = "<b:Id>" + value + "</b:Id>";
				}
				xmlType = "EntityReference";
				if (BYn.kj(logicalName)) {
					content += "<b:LogicalName nil=\"true\"/>";
				} else {
					content = content + "<b:LogicalName>" + logicalName + "</b:LogicalName>";
				}
			} else if (xmlType.Equals("managedproperty"))	{
				ns = "";
			} else if (xmlType.Equals("memo"))	{
				ns = "http://www.w3.org/2001/XMLSchema";
				xmlType = "string";
			} else if (xmlType.Equals("money"))	{
				ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
				xmlType = "Money";
				// The amount is wrapped in a d:Value element that declares its own d namespace,
				// the same way picklist and status are handled below.
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			} else if (xmlType.Equals("partylist"))	{
				ns = "";
				// Ids and logical names are both split on InputNames.W and must give the same count.
				// Every id also needs a non-empty logical name.
				if (value == null || logicalName == null) {
					throw Bni.i("CoreException", "The array lengths of '{0}' and '{1}' are not equal.", (name + InputNames.Wi), (name + InputNames.WY));
				}
				string[] ids = BEM.q(value, InputNames.W);
				string[] logicalNames = BEM.q(logicalName, InputNames.W);
				if (ids.Length != logicalNames.Length) {
					throw Bni.i("CoreException", "The array lengths of '{0}' and '{1}' are not equal.", (name + InputNames.Wi), (name + InputNames.WY));
				}
				if (ids.Length != 0) {
					ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
					xmlType = "EntityCollection";
					content = "<d:Entities>";
					// Each id k is paired with logicalNames[k], so the order in the two split
					// lists must match.
					for (int k = 0; k < ids.Length; k += 1) {
						// Each party becomes an activityparty entity whose InputNames.WS attribute holds
						// an EntityReference.
						content = content + "<d:Entity><d:Attributes><b:KeyValuePairOfstringanyType><c:key>" + InputNames.WS + "</c:key><c:value i:type=\"d:EntityReference\">";
						content = content + "<b:Id>" + ids[k] + "</b:Id>";
						if (!BYn.kj(logicalNames[k])) {
							content = content + "<b:LogicalName>" + logicalNames[k] + "</b:LogicalName>";
						} else {
							throw Bni.i("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", propertyName);
						}
						content += "</c:value></b:KeyValuePairOfstringanyType></d:Attributes><d:LogicalName>activityparty</d:LogicalName></d:Entity>";
					}
					content += "</d:Entities>";
				}
			} else if (xmlType.Equals("picklist"))	{
				ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
				xmlType = "OptionSetValue";
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			} else if (xmlType.Equals("relationship"))	{
				xmlType = "Relationship";
				// The input is used as the relationship SchemaName, and PrimaryEntityRole is
				// always nil.
				content = "<b:PrimaryEntityRole i:nil=\"true\" /><b:SchemaName>" + content + "</b:SchemaName>";
				ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
			} else if (xmlType.Equals("state"))	{
				ns = "";
			} else if (xmlType.Equals("status"))	{
				ns = "http://schemas.microsoft.com/xrm/2011/Contracts";
				xmlType = "OptionSetValue";
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			} else if (xmlType.Equals("string"))	{
				ns = "http://www.w3.org/2001/XMLSchema";
			} else if (xmlType.Equals("guid") || xmlType.Equals("uniqueidentifier"))	{
				ns = "http://schemas.microsoft.com/2003/10/Serialization/";
				xmlType = "guid";
			} else if (xmlType.Equals("virtual"))	{
				ns = "";
			}
			if (!BYn.kj(ns)) {
			} else {
				throw Bni.i("CoreException", "The type {0} could not be resolved.", type);
			}
			// FormatProperty and c index this array by position: 0 is the key, 1 the xsi type, 2
			// the namespace and 3 the content.
			string[] parts = new string[4];
			parts[0] = propertyName;
			parts[1] = xmlType;
			parts[2] = ns;
			parts[3] = content;
			string[] output = parts;
            return output;
        }

        /// <summary>
        /// The value and logical name pass through BYn.kt before ResolveValue runs. The markup that
        /// ResolveValue adds itself, such as the Id and LogicalName tags, is added after that step
        /// and does not pass through it.
        /// </summary>
        private static string FormatProperty(string name, string type, string value, string logicalName)
        {
            string escapedValue = value;
            string escapedLogicalName = logicalName;
			if (!BYn.kj(value))	{
				escapedValue = BYn.kt(value);
			}
			if (!BYn.kj(logicalName))	{
				escapedLogicalName = BYn.kt(logicalName);
			}
			// ResolveValue runs even when the nil template is chosen next. Its checks, such as the
			// owner id/logical-name rule, still throw for entries that have no value.
			string[] resolved = ResolveValue(name, type, escapedValue, escapedLogicalName);
			string xml;
			// The choice of nil depends on the escaped input value, not on the resolved content. A
			// lookup with no id therefore gets the nil template even though ResolveValue built Id
			// and LogicalName markup for it.
			if (BYn.kj(escapedValue))	{
				xml = string.Format(KeyValuePairTemplate, resolved[0], NilValueTemplate);
			} else {
				xml = string.Format(KeyValuePairTemplate, resolved[0], string.Format(TypedValueTemplate, resolved[1], resolved[2], resolved[3]));
			}
            return xml;
        }

        /// <summary>
        /// Builds an elementName collection from the "paramname", "paramtype" and "paramvalue"
        /// inputs, read by index. The opening and closing tags are written only when
        /// bN("paramname") is greater than zero.
        /// </summary>
        protected internal string c(BuM request, string indent, string elementName)
        {
			string xml = "";
			if (request.bN("paramname") > 0)	{
				xml = xml + indent + "<b:" + elementName + " xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
			}
			for (int index = 0; index < request.bN("paramname"); index += 1)	{
				string paramName = request.mr("paramname", index);
				string paramType = request.mr("paramtype", index);
				string paramValue = request.mr("paramvalue", index);
				string logicalName = "";
				// "paramlogicalname" may have fewer entries than the other inputs. Any index
				// beyond them uses "".
				if (request.bN("paramlogicalname") > index)	{
					logicalName = request.mr("paramlogicalname", index);
				}
				if (!paramType.ToLower().Equals("rawxml"))
				{
					// Inside this expression, indent is reassigned as the concatenation runs, so
					// the order of the parts decides each line's indentation. The statement after
					// it applies one more BEM.M step.
					string[] resolved = ResolveValue(paramName, paramType, BYn.kj(paramValue) ? paramValue : BYn.kt(paramValue), BYn.kj(logicalName) ? logicalName : BYn.kt(logicalName));
					xml = xml + (indent = indent + "  ") + "<b:KeyValuePairOfstringanyType>\r\n" + (indent = indent + "  ") + "<c:key>" + BYn.kt(resolved[0]) + "</c:key>\r\n" + indent + "<c:value i:type=\"b:" + BYn.kt(resolved[1]) + "\">\r\n" + (indent = indent + "  ") + resolved[3] + "\r\n" + (indent = BEM.M(indent, 0, indent.Length - 2)) + "</c:value>\r\n" + (indent = BEM.M(indent, 0, indent.Length - 2)) + "</b:KeyValuePairOfstringanyType>\r\n";
					indent = BEM.M(indent, 0, indent.Length - 2);
				}
				else
				{
					// For the rawxml type, paramValue is inserted as it stands between the key and
					// the closing tag. No c:value wrapper is added and it does not pass through
					// BYn.kt.
					xml = xml + (indent = indent + "  ") + "<b:KeyValuePairOfstringanyType>\r\n" + (indent = indent + "  ") + "<c:key>" + BYn.kt(paramName) + "</c:key>\r\n" + paramValue + (indent = BEM.M(indent, 0, indent.Length - 2)) + "</b:KeyValuePairOfstringanyType>\r\n";
				}
			}
			if (request.bN("paramname") > 0) {
				xml = xml + BEM.M(indent, 0, indent.Length - 2) + "</b:" + elementName + ">\r\n";
			}
			string output = xml;
			return output;
        }

        /// <summary>
        /// The argument should hold OrganizationRequest fragments such as filled copies of G.
        /// ContinueOnError=false and ReturnResponses=true are fixed in the template.
        /// </summary>
        protected internal string q(string requests)
        {
			string output = string.Format(ExecuteMultipleBody, requests);
            return output;
        }

        /// <summary>
        /// The query text goes inside a FetchExpression Query element.
        /// </summary>
        protected internal string i(string query)
        {
			string output = string.Format(RetrieveMultipleBody, query);
            return output;
        }

        /// <summary>
        /// Reads "newid" when no entity is given, otherwise "newid:" plus the entity.
        /// </summary>
        protected internal static string x(BuM request, string entity)
        {
			string newId = "";
			if (BYn.kj(entity))	{
				newId = request.bQ("newid");
			} else {
				newId = request.bQ("newid:" + entity);
			}
			string result;
			if (!BYn.kj(newId))	{
				string[] parts = BYn.SO(newId, "-");
				// Only the group lengths 8-4-4-4-12 between hyphens are checked, not the
				// characters. For example, "abc" throws, while a string of five groups with those
				// lengths passes.
				if (parts.Length == 5 && parts[0].Length == 8 && parts[1].Length == 4 && parts[2].Length == 4 && parts[3].Length == 4 && parts[4].Length == 12)	{
					result = newId;
				} else {
					throw Bni.i("CoreException", "The new GUID {0} is illegal.", newId);
				}
			} else {
				// When no new id is supplied, the all-zero GUID string is returned.
				result = "00000000-0000-0000-0000-000000000000";
			}
            string output = result;
            return output;
        }

        protected internal static string x(BTA connection, string action, string url, string body)
        {
			// The text to log is taken from the body before message.q() rewrites it, so the log
			// shows the original request.
			string loggedRequest = BYn.kE(body);
			string logFile = connection.tY(InputNames.xK);
			string connectionId = connection.tY(InputNames.Wv);
			string tokenInfo = connection.tY(InputNames.Wm);
			// The token setting is split on ";". Only when there are at least three parts are the
			// value, key and id taken from parts 0, 1 and 2; otherwise all three stay "".
			string[] tokenParts = BYn.SO(tokenInfo, ";");
			string tokenValue = "";
			string tokenKey = "";
			string tokenId = "";
			if (tokenParts != null && tokenParts.Length >= 3) {
				tokenValue = tokenParts[0];
				tokenKey = tokenParts[1];
				tokenId = tokenParts[2];
			}
			bool secure = false;
			string serviceUrl = BYn.Sd(connection.tY(InputNames.m), "");
			if (serviceUrl.StartsWith("https://"))	{
				secure = true;
			}
			string requestLogFormat = "Decrypted Message [Connection:{0}][Request]\r\n{1}\r\n";
			string responseLogFormat = "Decrypted Message [Connection:{0}][Reponse]\r\n{1}\r\n";
			Bxi message = new Bxi(tokenValue, tokenKey, tokenId, action, url, body, secure);
			// The rewritten body is the one sent, and the raw reply is passed back through
			// message.q.
			body = message.q();
			string response = "";
			try {
				string rawResponse = BPd.U(connection, message, action, body);
				response = message.q(rawResponse);
			    string output = response;
                return output;
			} catch (BuA ex) {
				response = BYn.On(ex);
				throw ex;
			} finally {
				if (!BYn.kj(logFile))	{
					// Logging happens only when a log file is set and the level under InputNames.xZ is at
					// least 3. It runs on both success and failure.
					if (BYn.T(connection.tY(InputNames.xZ), 0) >= 3)	{
						BYB.d(logFile).q(3, BYn.SJ(requestLogFormat, new string[] {connectionId, loggedRequest}));
						BYB.d(logFile).q(3, BYn.SJ(responseLogFormat, new string[] {connectionId, response}));
					}
				}
			}
        }

        /// <summary>
        /// Finds the token service URL. It fetches serviceUrl + "?wsdl", takes the location of
        /// /definitions/import, fetches that import, and reads the issuer metadata Address. An
        /// address like "X/adfs/services/trust/mex" becomes
        /// "X/adfs/services/trust/13/usernamemixed".
        /// </summary>
        protected internal static string P(BTA connection, string serviceUrl)
        {
			string stsUrl = "";
			Hx wsdlReader = null;
			string importUrl = "";
            string wsdl = "";
            // Only the connection's URL attribute is checked here. The fetches below use the
            // serviceUrl argument.
            string url = connection.tY(InputNames.m);
			if (BYn.kj(url))	{
				throw Bni.i("CoreException", "The URL attribute is null or empty.");
			}
			try {
				wsdl = y(connection, serviceUrl + "?wsdl");
				wsdlReader = new Hx();
				wsdlReader.f(wsdl);
				wsdlReader.e("/definitions/import");
				int count = wsdlReader.L();
				if (count == 0) {
					throw Bni.i("CoreException", "A valid URL could not be obtained from {0}", wsdl);
				}
				// The loop keeps the value for the last index where wsdlReader.g returns
				// "location".
				for (int index = 0; index < count; index += 1) {
					if (wsdlReader.g(index).Equals("location")) {
						importUrl = wsdlReader.H(index);
					}
				}
			} catch (Exception) {
				importUrl = "";
			}
			if (!BYn.kj(importUrl)) {
			} else {
				throw Bni.i("CoreException", "A valid import wsdl could not be obtained from {0}", wsdl);
			}
			string importWsdl = y(connection, importUrl);
			try {
				BxB reader = new BxB();
				reader.g("/definitions/Policy/ExactlyOne/All/EndorsingSupportingTokens/Policy/IssuedToken/Issuer/Metadata/Metadata/MetadataSection/MetadataReference/Address");
				reader.d(importWsdl);
				string address = reader.M("/definitions/Policy/ExactlyOne/All/EndorsingSupportingTokens/Policy/IssuedToken/Issuer/Metadata/Metadata/MetadataSection/MetadataReference/Address");
				// The match is case-insensitive and must come after position 0. If there is no
				// match, stsUrl stays "" and the "STSUrl could not be obtained" error follows.
				int mexIndex = address.ToLower().IndexOf("/adfs/services/trust/mex");
				if (mexIndex > 0) {
					stsUrl = BEM.M(address, 0, mexIndex) + "/adfs/services/trust/13/usernamemixed";
				}
			} catch (Exception) {
				stsUrl = "";
			}
			if (!BYn.kj(stsUrl)) {
			} else {
				throw Bni.i("CoreException", "The STSUrl could not be obtained.");
			}
			string output = stsUrl;
            return output;
        }

        /// <summary>
        /// Fetches a URL through Bri and returns the converted text. client.c() is called on every
        /// path out, both when returning and when throwing.
        /// </summary>
        protected internal static string y(BTA connection, string url)
        {
			string content = "";
			Bri client = new Bri(connection);
			client.T(url);
			try {
				content = client.B();
			} catch (Exception ex) {
				content = client.v();
				if (!BYn.kj(content)) {
					string message = BPd.B(content);
					if (BYn.kj(message)) {
						message = content;
					}
					if (!BYn.kj(message)) {
						client.c();
						throw Bni.i("CoreException", content);
					}
				}
				client.c();
				throw Bni.i("CoreException", BYn.On(ex));
			}
			// The response is converted using the connection setting InputNames.K. An empty result counts
			// as a failure.
			content = BYn.Sw(client.o(), connection.tY(InputNames.K));
			if (BYn.kj(content)) {
				client.c();
                throw Bni.i("CoreException", "Data could not be obtained from {0}", url);
			}
			client.c();
			string output = content;
            return output;
        }

        /// <summary>
        /// Joins the action name to the discovery or organization contract URI. For example,
        /// "Execute" gives ".../IOrganizationService/Execute".
        /// </summary>
        protected internal static string U(string action, bool discovery)
        {
            string url = "";
            if (discovery)
            {
                url = "http://schemas.microsoft.com/xrm/2011/Contracts/Discovery/IDiscoveryService/" + action;
            }
            else
            {
                url = "http://schemas.microsoft.com/xrm/2011/Contracts/Services/IOrganizationService/" + action;
            }
            string output = url;
            return output;
        }

        /// <summary>
        /// Fills template K. Its slots are: {0} timestamp, {1} To address, {2} security content,
        /// {3} a new message GUID, {4} action URI and {5} caller id. The result is only the
        /// envelope start and header, so a body from q or i must follow it.
        /// </summary>
        protected internal string w(string callerId, string action, string url, bool discovery)
        {
			// Element 0 fills Created and element 1 fills Expires in template u, which appends "Z"
			// to each.
			string[] timestamps = BPd.o();
			if (BYn.kj(callerId))	{
				callerId = "00000000-0000-0000-0000-000000000000";
			}
			string actionUrl = U(action, discovery);
			string security = base.I.tY(InputNames.Wm);
			string timestamp = string.Format(u, timestamps[0], timestamps[1]);
			// A signature is added only when both the key (InputNames.WN) and the assertion id (InputNames.WA)
			// are set. Otherwise the Security header holds only the stored token and the
			// timestamp.
			if (!BYn.kj(base.I.tY(InputNames.WN)) && !BYn.kj(base.I.tY(InputNames.WA)))	{
				security = security + BuildSignature(timestamp);
			}
            string envelope = string.Format(K, timestamp, url, security, System.Guid.NewGuid().ToString(), actionUrl, callerId);
            return envelope;
        }

        /// <summary>
        /// Signs the timestamp with the InputNames.WN key. The result is the cji Signature, whose
        /// KeyIdentifier holds the InputNames.WA assertion id. Any error here is replaced by one
        /// generic CoreException.
        /// </summary>
        private string BuildSignature(string timestamp)
        {
			try {
				// The timestamp is digested first, and the SignedInfo holding that digest is then
				// signed with the InputNames.WN key. Changing this order would change what is signed.
				string digest = BYn.Og(wH.c(BYn.Oj(timestamp)));
				string signedInfo = string.Format(I, digest);
				string signature = BYn.Og(wH.J(BYn.Oj(signedInfo), BYn.OR(base.I.tY(InputNames.WN))));
				return string.Format(cji, new string[] {signedInfo, signature, base.I.tY(InputNames.WA)});
			} catch (Exception) {
				throw Bni.i("CoreException", "A security token signature could not be generated.");
			}
        }

        /// <summary>
        /// Parses the response with BxH and adds each target column to columns through BPd.H. Every
        /// exception, including one built from the parser's own error text, is rethrown as
        /// DescribeEntityException.
        /// </summary>
        protected internal static void w(BEB columns, BuM request, string xml)
        {
			try {
                Bxf parser = new BxH();
				parser.d(xml);
				string error = parser.c();
				if (!BYn.kj(error)) {
					throw new Exception(error);
				}
				BEB sourceColumns = parser.g();
				BEB targetColumns = parser.q();
				// For each source key ending in "name", the matching target column named h +
				// "_name" gets the larger cjl of the two. For example, a source value of 100 and a
				// target value of 50 leave the target at 100.
				BVn enumerator = sourceColumns.g();
				for (; enumerator.tQ();) {
					string key = (string)enumerator.tN();
					if (key.EndsWith("name")) {
						ColumnInfo column = (ColumnInfo)sourceColumns.U(key);
						if (targetColumns.ContainsKey(column.h + "_name")) {
							ColumnInfo nameColumn = (ColumnInfo)targetColumns.U(column.h + "_name");
							if (column.cjl > nameColumn.cjl) {
								nameColumn.cjl = column.cjl;
							}
						}
					}
				}
				enumerator = targetColumns.g();
				for (; enumerator.tQ();) {
					string key = (string)enumerator.tN();
					ColumnInfo entry = (ColumnInfo)targetColumns.U(key);
					BPd.H(columns, request, entry.v, entry.x, entry.W, entry.m, entry.A, entry.N, entry.B, entry.r, entry.c, entry.j, entry.cjl, entry.Q);
				}
			} catch (Exception ex) {
				throw Bni.i("DescribeEntityException", "An error ocurred during response XML parsing: {0}", BYn.On(ex));
			}
        }

        /// <summary>
        /// The precision setting is required. It is stored in the static BPd.b before parsing, and
        /// because that field is static it is shared by all callers.
        /// </summary>
        protected internal static BEB R(BuM request, string xml)
        {
            BEB columns = new BEB();
            string precision = request.bQ(InputNames.O);
			if (BYn.kj(precision))	{
				throw Bni.i("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
			}
			BPd.b = BYn.kF(precision);
			w(columns, request, xml);
            BEB output = columns;
            return output;
        }

        protected internal static string k(string baseUrl)
        {
            string url = baseUrl + "/XRMServices/2011/Organization.svc";
            return url;
        }

        /// <summary>
        /// If there is no colon, the value is returned unchanged. Otherwise BEM.f gets the index
        /// just past the first colon; for "a:Entity" that index is 2.
        /// </summary>
        protected internal static string f(string value)
        {
			string result;
			if (value.IndexOf(":") != -1) {
				result = BEM.f(value, value.IndexOf(":") + 1);
			} else {
				result = value;
			}
            return result;
        }
		
        /// <summary>
        /// Opens the envelope and header but never closes soap:Envelope. The RetrieveMultiple and
        /// ExecuteMultiple body templates supply the closing tags.
        /// </summary>
        protected internal static string K = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n  xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" \n  xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n  <soap:Header>\n    <a:Action soap:mustUnderstand=\"1\">\n    {4}</a:Action>\n    <CallerId xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts\">{5}</CallerId>\n    <a:MessageID>\n    urn:uuid:{3}</a:MessageID>\n    <a:ReplyTo>\n      <a:Address>\n      http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n    </a:ReplyTo>\n    <a:To soap:mustUnderstand=\"1\">\n    {1}</a:To>\n    <o:Security soap:mustUnderstand=\"1\"\n    xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">{0}{2}\n    </o:Security>\n  </soap:Header>";
        /// <summary>
        /// The single Reference points at "#_0", which is the u:Id set in template u. The signed
        /// timestamp must therefore come from that template.
        /// </summary>
        protected internal static string I = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod><Reference URI=\"#_0\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>{0}</DigestValue></Reference></SignedInfo>";
        protected internal static string u = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>{0}Z</u:Created><u:Expires>{1}Z</u:Expires></u:Timestamp>";
        protected internal static string cji = "\n<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">{0}\n  <SignatureValue>{1}</SignatureValue>\n  <KeyInfo>\n    <o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n      <o:KeyIdentifier ValueType=\"http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.0#SAMLAssertionID\">{2}</o:KeyIdentifier>\n    </o:SecurityTokenReference>\n  </KeyInfo>\n</Signature>";
        private static string RetrieveMultipleBody = "\n  <soap:Body>\n    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <query i:type=\"b:FetchExpression\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <b:Query>{0}\n        </b:Query>\n      </query>\n    </RetrieveMultiple>\n  </soap:Body>\n</soap:Envelope>";
        /// <summary>
        /// Slots: {0} entity logical name, {1} attribute pairs, {2} id, {3} request type and {4}
        /// request name. Its Attributes element declares the b and c prefixes that the
        /// BuildProperties output uses.
        /// </summary>
        protected internal static string G = "\n  <c:OrganizationRequest i:type=\"a:{3}\">\n    <a:Parameters>\n      <a:KeyValuePairOfstringanyType>\n        <b:key>Target</b:key>\n        <b:value i:type=\"a:Entity\">\n          <a:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n{1}\n          </a:Attributes>\n          <a:EntityState i:nil=\"true\"/>\n          <a:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n          <a:Id>{2}</a:Id>\n          <a:LogicalName>{0}</a:LogicalName>\n          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n        </b:value>\n      </a:KeyValuePairOfstringanyType>\n    </a:Parameters>\n    <a:RequestId i:nil=\"true\" />\n    <a:RequestName>{4}</a:RequestName>\n  </c:OrganizationRequest>";
        private static string ExecuteMultipleBody = "\n <soap:Body>\n   <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n     <request i:type=\"a:ExecuteMultipleRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n       <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n         <a:KeyValuePairOfstringanyType>\n           <b:key>Requests</b:key>\n           <b:value i:type=\"c:OrganizationRequestCollection\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">{0}\n           </b:value>\n         </a:KeyValuePairOfstringanyType>\n         <a:KeyValuePairOfstringanyType>\n           <b:key>Settings</b:key>\n           <b:value i:type=\"c:ExecuteMultipleSettings\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">\n             <c:ContinueOnError>false</c:ContinueOnError>\n             <c:ReturnResponses>true</c:ReturnResponses>\n           </b:value>\n         </a:KeyValuePairOfstringanyType>\n       </a:Parameters>\n       <a:RequestId i:nil=\"true\"/>\n       <a:RequestName>ExecuteMultiple</a:RequestName>\n     </request>\n   </Execute>\n </soap:Body>\n</soap:Envelope>";
        private static string KeyValuePairTemplate = "\n               <b:KeyValuePairOfstringanyType>\n                  <c:key>{0}</c:key>{1}\n               </b:KeyValuePairOfstringanyType>";
        /// <summary>
        /// The d prefix is bound to the namespace that ResolveValue returns, and that namespace
        /// appears in the xsi type as d:{0}.
        /// </summary>
        private static string TypedValueTemplate = "\n                  <c:value i:type=\"d:{0}\" xmlns:d=\"{1}\">{2}</c:value>";
        /// <summary>
        /// Used by FormatProperty when the escaped value is treated as empty, regardless of the
        /// type.
        /// </summary>
        private static string NilValueTemplate = "\n                  <c:value i:nil=\"true\" />";
    }
}
