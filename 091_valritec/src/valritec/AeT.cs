/*
 * Builds the SOAP XML for an organization web service. Entity attribute lists are turned into
 * typed key-value pairs, and the same pieces make up request parameter blocks, ExecuteMultiple and
 * RetrieveMultiple bodies, and a header with addressing, a timestamp and an optional HMAC-SHA1
 * signature. BuildAttributes sends plain properties straight to BuildAttributeXml. Reference-like
 * properties wait for a second pass that merges their parts before BuildAttributeXml is called.
 * BuildAttributeXml escapes the value and asks ResolveType for the type name, namespace and
 * content. The class also reads WSDL to find a token service address, sends a built request
 * through a messenger with optional logging, and turns describe-entity responses into columns. The
 * instance methods read their connection settings from the inherited cgq field.
 */
using System;
using System.Data;
using System.IO.Compression;
using System.Management;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.Configuration;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Net.Sockets;

namespace valritec
{
	internal class AeT : valritec.AeV
	{
		/// <summary>
		/// Same as G(attributes, suffix) but with no suffix, so the three AFi key names are looked
		/// up as they are.
		/// </summary>
		protected internal static string v(valritec.Amj attributes)
		{
			string result = valritec.AeT.BuildAttributes(attributes, valritec.AFi.qd, valritec.AFi.qi, valritec.AFi.qx);

			return result;
		}

		/// <summary>
		/// Appends ":" and the suffix to each of the three key names. For example, suffix "2" reads
		/// qd+":2", qi+":2" and qx+":2", so each suffixed group of properties in one attribute set
		/// is built separately.
		/// </summary>
		protected internal static string G(valritec.Amj attributes, string suffix)
		{
			string result = valritec.AeT.BuildAttributes(attributes, valritec.AFi.qd + ":" + suffix, valritec.AFi.qi + ":" + suffix, valritec.AFi.qx + ":" + suffix);

			return result;
		}

		/// <summary>
		/// Walks the parallel name, type and value lists by index. Plain properties are emitted at
		/// once. Reference-like ones are collected for a second pass. The result therefore lists
		/// all plain properties first and then the merged references, in the order they were
		/// collected.
		/// </summary>
		private static string BuildAttributes(valritec.Amj attributes, string nameKey, string typeKey, string valueKey)
		{
			int count = attributes.Vw(nameKey);

			// All three lists must be non-empty and the same length. For example, 3 names, 3 types
			// and 2 values throw before any XML is built.
			if (count == 0 || count != attributes.Vw(typeKey) || count != attributes.Vw(valueKey))
			{
				throw valritec.AWp.a("CoreException", "The number of PropertyName, PropertyType, and PropertyValue attributes are not equal or not specified.");
			}

			string xml = "";
			string propertyType = "";
			string propertyName = "";
			string propertyValue = "";
			valritec.AhD lookupNames = new valritec.AhD();
			valritec.AhD lookupIndexes = new valritec.AhD();

			for (int index = 0; index < count; index++)
			{
				propertyName = attributes.Mr(nameKey, index);
				// The type is lowercased so the string tests below can compare against lowercase
				// literals.
				propertyType = attributes.Mr(typeKey, index).ToLower();
				// When Any.kg judges the "null:"+name attribute true (false is its fallback), the
				// listed value is ignored and null is passed on. BuildAttributeXml then uses the
				// nil value template for it.
				bool isNull = valritec.Any.kg(attributes.Vf("null:" + propertyName), false);

				if (isNull)
				{
					propertyValue = null;
				}
				else
				{
					propertyValue = attributes.Mr(valueKey, index);
				}

				if (valritec.Any.Rx(propertyName) || valritec.Any.Rx(propertyType))
				{
					throw valritec.AWp.a("CoreException", "The PropertyName or PropertyType is null or empty");
				}

				// Owner, customer, lookup, partylist and calendarrules are deferred. Their name
				// and original index go into two parallel lists, so the second loop can reread the
				// type and join related entries.
				if (propertyType.Equals("owner") || propertyType.Equals("customer") || propertyType.Equals("lookup") || propertyType.Equals("partylist") || propertyType.Equals("calendarrules"))
				{
					lookupNames.Add(propertyName);
					lookupIndexes.Add(index);
				}
				else
				{
					// Plain properties have no logical name, so null is passed as the fourth
					// argument.
					xml += valritec.AeT.BuildAttributeXml(propertyName, propertyType, propertyValue, null);
				}
			}

			string lookupName = "";
			string baseName = "";
			string lookupType = "";
			string[] lookupValues = null;

			// Second pass, one step per deferred entry. Entries that are empty by the time they
			// are reached are skipped.
			for (int index = 0; index < lookupNames.Y(); index++)
			{
				lookupName = (string)lookupNames.c(index);

				if (valritec.Any.Rx(lookupName))
				{
					continue;
				}

				baseName = "";
				// The type is reread through the stored original index, because lookupNames only
				// holds names.
				lookupType = attributes.Mr(typeKey, (int)lookupIndexes.c(index)).ToLower();

				// The base name comes from trimming whichever of the six AFi suffixes the name
				// ends with, tested in this order. If none matches, baseName stays empty and that
				// empty name is what gets emitted.
				if (lookupName.EndsWith(valritec.AFi.YO))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.YO);
				}
				else if (lookupName.EndsWith(valritec.AFi.Yi))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.Yi);
				}
				else if (lookupName.EndsWith(valritec.AFi.YP))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.YP);
				}
				else if (lookupName.EndsWith(valritec.AFi.Yb))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.Yb);
				}
				else if (lookupName.EndsWith(valritec.AFi.YW))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.YW);
				}
				else if (lookupName.EndsWith(valritec.AFi.YM))
				{
					baseName = valritec.AeV.c(lookupName, valritec.AFi.YM);
				}

				// Q chooses between the y and j helpers. Only y is given valueKey. Either result
				// is read as value at [0] and logical name at [1].
				if (valritec.AeV.Q(attributes))
				{
					lookupValues = valritec.AeV.y(attributes, baseName, lookupNames, lookupIndexes, lookupType, valueKey);
				}
				else
				{
					lookupValues = valritec.AeV.j(attributes, baseName, lookupNames, lookupIndexes, lookupType);
				}

				// The merged reference is written under the base name, not under the suffixed name
				// that was collected.
				xml += valritec.AeT.BuildAttributeXml(baseName, lookupType, lookupValues[0], lookupValues[1]);
			}

			return xml;
		}

		/// <summary>
		/// Maps a type to an i:type name, its XML namespace and the inner content, and returns
		/// {name, typeName, namespace, content}. Any branch that leaves the namespace empty ends in
		/// the "could not be resolved" error below. That covers calendarrules, managedproperty,
		/// state, virtual, an empty partylist and every unknown type.
		/// </summary>
		private static string[] ResolveType(string name, string type, string value, string logicalName)
		{
			string typeName = type.ToLower();
			string typeNamespace = "";
			string content = value;
			string propertyName = name;

			if (typeName.Equals("bigint"))
			{
				typeName = "long";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("boolean"))
			{
				// Only the boolean text is lowercased, so "True" is sent as "true", the XML Schema
				// lexical form.
				if (content != null)
				{
					content = content.ToLower();
				}

				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("calendarrules"))
			{
				typeNamespace = "";
			}
			else if (typeName.Equals("datetime"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				typeName = "dateTime";

				// Non-empty values are parsed by AnB.a and rewritten in the AeV.X format with "Z"
				// appended. Any parse failure becomes a CoreException that quotes the input.
				if (!valritec.Any.Rx(content))
				{
					try
					{
						valritec.AnB parsed = valritec.AnB.a(content, false, true);
						content = parsed.v(valritec.AeV.X, true) + "Z";
					}
					catch (Exception)
					{
						throw valritec.AWp.a("CoreException", "{0} could not be parsed to a datetime.", new object[] { content });
					}
				}
			}
			else if (typeName.Equals("decimal"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("double"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("entityname"))
			{
				typeName = "string";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("integer"))
			{
				typeName = "int";
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("lookup") || typeName.Equals("owner") || typeName.Equals("customer"))
			{
				typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";

				// Owner and customer need both the id and the logical name, or neither. An id with
				// an empty logical name throws, while lookup accepts either part alone.
				if ((typeName.Equals("owner") || typeName.Equals("customer")) && ((valritec.Any.Rx(value) && !valritec.Any.Rx(logicalName)) || (!valritec.Any.Rx(value) && valritec.Any.Rx(logicalName))))
				{
					throw valritec.AWp.a("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", new object[] { propertyName });
				}

				// A missing part becomes a nil element, so the reference content always holds both
				// an Id child and a LogicalName child.
				if (valritec.Any.Rx(value))
				{
					content = "<b:Id nil=\"true\"/>";
				}
				else
				{
					content = "<b:Id>" + value + "</b:Id>";
				}

				typeName = "EntityReference";

				if (valritec.Any.Rx(logicalName))
				{
					content += "<b:LogicalName nil=\"true\"/>";
				}
				else
				{
					content = content + "<b:LogicalName>" + logicalName + "</b:LogicalName>";
				}
			}
			else if (typeName.Equals("managedproperty"))
			{
				typeNamespace = "";
			}
			else if (typeName.Equals("memo"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
				typeName = "string";
			}
			else if (typeName.Equals("money"))
			{
				typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
				typeName = "Money";
				// Money, picklist and status values are wrapped in a d:Value element that declares
				// its own namespace, because ValueTemplate's d prefix is on the outer c:value.
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			}
			else if (typeName.Equals("partylist"))
			{
				typeNamespace = "";

				// A null id list or logical-name list raises the length-mismatch message before
				// any split is made.
				if (value == null || logicalName == null)
				{
					throw valritec.AWp.a("CoreException", "The array lengths of '{0}' and '{1}' are not equal.", new object[] { name + valritec.AFi.Yb, name + valritec.AFi.YW });
				}

				// Both lists are split on AFi.Y and paired by position. For example, two ids with
				// two logical names give two Entity elements, and unequal counts throw.
				string[] ids = valritec.AUB.I(value, valritec.AFi.Y);
				string[] logicalNames = valritec.AUB.I(logicalName, valritec.AFi.Y);

				if (ids.Length != logicalNames.Length)
				{
					throw valritec.AWp.a("The array lengths of '{0}' and '{1}' are not equal.", name + valritec.AFi.Yb, new object[] { name + valritec.AFi.YW });
				}

				// Only a non-empty id list gets a namespace. An empty split leaves the namespace
				// empty, so the check after the chain throws.
				if (ids.Length != 0)
				{
					typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
					typeName = "EntityCollection";
					content = "<d:Entities>";

					for (int index = 0; index < ids.Length; index++)
					{
						// Each party becomes an activityparty entity whose one attribute, keyed by
						// AFi.YT, holds an EntityReference. A blank logical name in any position
						// throws, even after earlier entries were written.
						content = content + "<d:Entity><d:Attributes><b:KeyValuePairOfstringanyType><c:key>" + valritec.AFi.YT + "</c:key><c:value i:type=\"d:EntityReference\">";
						content = content + "<b:Id>" + ids[index] + "</b:Id>";

						if (!valritec.Any.Rx(logicalNames[index]))
						{
							content = content + "<b:LogicalName>" + logicalNames[index] + "</b:LogicalName>";
						}
						else
						{
							throw valritec.AWp.a("CoreException", "The {0}_LogicalName and {0}_Id are both required to set {0}.", new object[] { propertyName });
						}

						content += "</c:value></b:KeyValuePairOfstringanyType></d:Attributes><d:LogicalName>activityparty</d:LogicalName></d:Entity>";
					}

					content += "</d:Entities>";
				}
			}
			else if (typeName.Equals("picklist"))
			{
				typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
				typeName = "OptionSetValue";
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			}
			else if (typeName.Equals("relationship"))
			{
				typeName = "Relationship";
				// PrimaryEntityRole is always written as nil. Only the schema name comes from the
				// value.
				content = "<b:PrimaryEntityRole i:nil=\"true\" /><b:SchemaName>" + content + "</b:SchemaName>";
				typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
			}
			else if (typeName.Equals("state"))
			{
				typeNamespace = "";
			}
			else if (typeName.Equals("status"))
			{
				typeNamespace = "http://schemas.microsoft.com/xrm/2011/Contracts";
				typeName = "OptionSetValue";
				content = "<d:Value xmlns:d=\"http://schemas.microsoft.com/xrm/2011/Contracts\">" + content + "</d:Value>";
			}
			else if (typeName.Equals("string"))
			{
				typeNamespace = "http://www.w3.org/2001/XMLSchema";
			}
			else if (typeName.Equals("guid") || typeName.Equals("uniqueidentifier"))
			{
				// Both guid spellings map to the serialization guid type.
				typeNamespace = "http://schemas.microsoft.com/2003/10/Serialization/";
				typeName = "guid";
			}
			else if (typeName.Equals("virtual"))
			{
				typeNamespace = "";
			}

			if (valritec.Any.Rx(typeNamespace))
			{
				throw valritec.AWp.a("CoreException", "The type {0} could not be resolved.", new object[] { type });
			}

			string[] result = new string[] { propertyName, typeName, typeNamespace, content };

			return result;
		}

		/// <summary>
		/// Escapes the value and logical name with Any.Ru only when they are non-empty, so null
		/// stays null. The escaping happens before ResolveType, so the Id and LogicalName text is
		/// escaped while the markup ResolveType adds around it is not.
		/// </summary>
		private static string BuildAttributeXml(string name, string type, string value, string logicalName)
		{
			string escapedValue = value;
			string escapedLogicalName = logicalName;

			if (!valritec.Any.Rx(value))
			{
				escapedValue = valritec.Any.Ru(value);
			}

			if (!valritec.Any.Rx(logicalName))
			{
				escapedLogicalName = valritec.Any.Ru(logicalName);
			}

			string[] resolved = valritec.AeT.ResolveType(name, type, escapedValue, escapedLogicalName);
			string xml;

			// The nil choice rests on the escaped input value, not on ResolveType's content. A
			// lookup with an empty value therefore gets the nil template even though ResolveType
			// built Id and LogicalName content for it.
			if (valritec.Any.Rx(escapedValue))
			{
				xml = string.Format(valritec.AeT.KeyValuePairTemplate, resolved[0], valritec.AeT.NilValueTemplate);
			}
			else
			{
				xml = string.Format(valritec.AeT.KeyValuePairTemplate, resolved[0], string.Format(valritec.AeT.ValueTemplate, resolved[1], resolved[2], resolved[3]));
			}

			return xml;
		}

		/// <summary>
		/// Builds an indented parameter block from the paramname, paramtype and paramvalue lists.
		/// The wrapping element, which declares the c prefix, is written only when there is at
		/// least one paramname. The indent grows by two spaces per nesting level and is trimmed
		/// with AUB.k.
		/// </summary>
		protected internal string v(valritec.Amj parameters, string indent, string elementName)
		{
			string xml = "";

			if (parameters.Vw("paramname") > 0)
			{
				xml = xml + indent + "<b:" + elementName + " xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\r\n";
			}

			for (int index = 0; index < parameters.Vw("paramname"); index++)
			{
				string paramName = parameters.Mr("paramname", index);
				string paramType = parameters.Mr("paramtype", index);
				string paramValue = parameters.Mr("paramvalue", index);
				string paramLogicalName = "";

				// paramlogicalname may be shorter than paramname. A missing entry defaults to an
				// empty string.
				if (parameters.Vw("paramlogicalname") > index)
				{
					paramLogicalName = parameters.Mr("paramlogicalname", index);
				}

				if (!paramType.ToLower().Equals("rawxml"))
				{
					// Empty values and logical names pass through unescaped. Others are escaped
					// with Ru before ResolveType wraps them in its own markup.
					string[] resolved = valritec.AeT.ResolveType(paramName, paramType, valritec.Any.Rx(paramValue) ? paramValue : valritec.Any.Ru(paramValue), valritec.Any.Rx(paramLogicalName) ? paramLogicalName : valritec.Any.Ru(paramLogicalName));

					indent = indent + "  ";
					xml = xml + indent + "<b:KeyValuePairOfstringanyType>\r\n";
					indent = indent + "  ";
					xml = xml + indent + "<c:key>" + valritec.Any.Ru(resolved[0]) + "</c:key>\r\n";
					xml = xml + indent + "<c:value i:type=\"b:" + valritec.Any.Ru(resolved[1]) + "\">\r\n";
					indent = indent + "  ";
					// resolved[3] is written raw, because it can hold nested elements built by
					// ResolveType.
					xml = xml + indent + resolved[3] + "\r\n";
					indent = valritec.AUB.k(indent, 0, indent.Length - 2);
					xml = xml + indent + "</c:value>\r\n";
					indent = valritec.AUB.k(indent, 0, indent.Length - 2);
					xml = xml + indent + "</b:KeyValuePairOfstringanyType>\r\n";
					indent = valritec.AUB.k(indent, 0, indent.Length - 2);
				}
				else
				{
					// For rawxml, paramValue is inserted verbatim with no indent, escaping or
					// typing. The caller's text stands in place of the c:value element.
					indent = indent + "  ";
					xml = xml + indent + "<b:KeyValuePairOfstringanyType>\r\n";
					indent = indent + "  ";
					xml = xml + indent + "<c:key>" + valritec.Any.Ru(paramName) + "</c:key>\r\n";
					xml = xml + paramValue;
					indent = valritec.AUB.k(indent, 0, indent.Length - 2);
					xml = xml + indent + "</b:KeyValuePairOfstringanyType>\r\n";
				}
			}

			if (parameters.Vw("paramname") > 0)
			{
				xml = xml + valritec.AUB.k(indent, 0, indent.Length - 2) + "</b:" + elementName + ">\r\n";
			}

			return xml;
		}

		/// <summary>
		/// Wraps the joined OrganizationRequest fragments in an ExecuteMultiple body. Its settings
		/// are ContinueOnError false and ReturnResponses true.
		/// </summary>
		protected internal string H(string requests)
		{
			string body = string.Format(valritec.AeT.ExecuteMultipleBody, requests);

			return body;
		}

		/// <summary>
		/// Places a fetch query, unescaped, inside a RetrieveMultiple body as a FetchExpression.
		/// </summary>
		protected internal string G(string query)
		{
			string body = string.Format(valritec.AeT.RetrieveMultipleBody, query);

			return body;
		}

		/// <summary>
		/// Reads "newid", or "newid:"+suffix, and checks only its shape: five dash-separated groups
		/// of 8, 4, 4, 4 and 12 characters. For example, 12345678-1234-1234-1234-123456789012
		/// passes. An empty id returns the fixed all-zero GUID string instead of throwing.
		/// </summary>
		protected internal static string H(valritec.Amj attributes, string suffix)
		{
			string newId = "";

			if (valritec.Any.Rx(suffix))
			{
				newId = attributes.Vf("newid");
			}
			else
			{
				newId = attributes.Vf("newid:" + suffix);
			}

			if (!valritec.Any.Rx(newId))
			{
				string[] parts = valritec.Any.km(newId, "-");

				if (parts.Length == 5 && parts[0].Length == 8 && parts[1].Length == 4 && parts[2].Length == 4 && parts[3].Length == 4 && parts[4].Length == 12)
				{
					return newId;
				}
				else
				{
					throw valritec.AWp.a("CoreException", "The new GUID {0} is illegal.", new object[] { newId });
				}
			}
			else
			{
				return "00000000-0000-0000-0000-000000000000";
			}
		}

		/// <summary>
		/// Sends a finished request. The Yr token is split on ";" into three parts for the AFp
		/// messenger, which rewrites the request. AeV.k posts it, and messenger.a turns the raw
		/// reply into the result.
		/// </summary>
		protected internal static string G(valritec.Ayy connection, string url, string action, string request)
		{
			// Rl runs before the messenger rewrites the request, so the log shows the request as
			// it was built.
			string logRequest = valritec.Any.Rl(request);
			string logName = connection.GetAttr(valritec.AFi.qH);
			string connectionId = connection.GetAttr(valritec.AFi.YU);

			string token = connection.GetAttr(valritec.AFi.Yr);

			string[] tokenParts = valritec.Any.km(token, ";");

			string tokenPart1 = "";
			string tokenPart2 = "";
			string tokenPart3 = "";

			// A token with fewer than three parts leaves all three parts empty.
			if (tokenParts != null && tokenParts.Length >= 3)
			{
				tokenPart1 = tokenParts[0];
				tokenPart2 = tokenParts[1];
				tokenPart3 = tokenParts[2];
			}

			bool useSsl = false;
			// Whether SSL is used follows the connection's r attribute, not the url argument.
			string serviceUrl = valritec.Any.kP(connection.GetAttr(valritec.AFi.r), "");

			if (serviceUrl.StartsWith("https://"))
			{
				useSsl = true;
			}

			string requestLogFormat = "Decrypted Message [Connection:{0}][Request]\r\n{1}\r\n";
			string responseLogFormat = "Decrypted Message [Connection:{0}][Reponse]\r\n{1}\r\n";

			valritec.AFp messenger = new valritec.AFp(tokenPart1, tokenPart2, tokenPart3, url, action, request, useSsl);
			request = messenger.H();

			string response = "";

			try
			{
				string rawResponse = valritec.AeV.k(connection, messenger, url, request);
				response = messenger.a(rawResponse);

				return response;
			}
			catch (valritec.Amy ex)
			{
				// On an Amy exception, the Qa text of the exception takes the response's place in
				// the log, and the same exception is rethrown.
				response = valritec.Any.Qa(ex);

				throw ex;
			}
			finally
			{
				// Logging runs in finally on success and failure alike. It happens only when a log
				// name is set and the qz level, read with a fallback of 0, is at least 3.
				if (!valritec.Any.Rx(logName))
				{
					if (valritec.Any.kw(connection.GetAttr(valritec.AFi.qz), 0) >= 3)
					{
						valritec.Ack.m(logName).I(3, valritec.Any.ky(requestLogFormat, new string[] { connectionId, logRequest }));
						valritec.Ack.m(logName).I(3, valritec.Any.ky(responseLogFormat, new string[] { connectionId, response }));
					}
				}
			}
		}

		/// <summary>
		/// Finds the token service address in stages. It fetches serviceUrl?wsdl and takes the
		/// location of /definitions/import. It then fetches that document and reads the issuer
		/// metadata address from its policy. Finally it replaces everything from the trust/mex path
		/// onward with the trust/13/usernamemixed path.
		/// </summary>
		protected internal static string Q(valritec.Ayy connection, string serviceUrl)
		{
			string stsUrl = "";
			valritec.Vk wsdl = null;
			string importLocation = "";
			string wsdlContent = "";
			string url = connection.GetAttr(valritec.AFi.r);

			// Only checks that the connection URL is set. The address actually fetched is
			// serviceUrl.
			if (valritec.Any.Rx(url))
			{
				throw valritec.AWp.a("CoreException", "The URL attribute is null or empty.");
			}

			try
			{
				wsdlContent = valritec.AeT.x(connection, serviceUrl + "?wsdl");
				wsdl = new valritec.Vk();
				wsdl.kb(wsdlContent);
				wsdl.kk("/definitions/import");
				int attributeCount = wsdl.c();

				if (attributeCount == 0)
				{
					throw valritec.AWp.a("CoreException", "A valid URL could not be obtained from {0}", new object[] { wsdlContent });
				}

				for (int index = 0; index < attributeCount; index++)
				{
					// When several attributes are named location, the last one wins.
					if (wsdl.d(index).Equals("location"))
					{
						importLocation = wsdl.Y(index);
					}
				}
			}
			catch (Exception)
			{
				// Any failure in the first stage becomes an empty location, which is reported
				// below together with the fetched WSDL text.
				importLocation = "";
			}

			if (valritec.Any.Rx(importLocation))
			{
				throw valritec.AWp.a("CoreException", "A valid import wsdl could not be obtained from {0}", new object[] { wsdlContent });
			}

			string importWsdl = valritec.AeT.x(connection, importLocation);

			try
			{
				valritec.AFD policy = new valritec.AFD();
				policy.a("/definitions/Policy/ExactlyOne/All/EndorsingSupportingTokens/Policy/IssuedToken/Issuer/Metadata/Metadata/MetadataSection/MetadataReference/Address");
				policy.U(importWsdl);
				string issuerAddress = policy.t("/definitions/Policy/ExactlyOne/All/EndorsingSupportingTokens/Policy/IssuedToken/Issuer/Metadata/Metadata/MetadataSection/MetadataReference/Address");
				int mexIndex = issuerAddress.ToLower().IndexOf("/adfs/services/trust/mex");

				// The test mexIndex > 0 rejects a match at position 0, where no prefix would be
				// kept.
				if (mexIndex > 0)
				{
					stsUrl = valritec.AUB.k(issuerAddress, 0, mexIndex) + "/adfs/services/trust/13/usernamemixed";
				}
			}
			catch (Exception)
			{
				stsUrl = "";
			}

			if (valritec.Any.Rx(stsUrl))
			{
				throw valritec.AWp.a("CoreException", "The STSUrl could not be obtained.");
			}

			return stsUrl;
		}

		/// <summary>
		/// Fetches a URL through Axp and calls e() on every exit path, including each throw.
		/// </summary>
		protected internal static string x(valritec.Ayy connection, string url)
		{
			string content = "";
			valritec.Axp client = new valritec.Axp(connection);
			client.v(url);

			try
			{
				content = client.v();
			}
			catch (Exception ex)
			{
				// After a failure, the error body from U() becomes the exception text when it is
				// non-empty. Otherwise the Qa text of the caught exception is used.
				content = client.U();

				if (!valritec.Any.Rx(content))
				{
					string errorMessage = valritec.AeV.o(content);

					if (valritec.Any.Rx(errorMessage))
					{
						errorMessage = content;
					}

					if (!valritec.Any.Rx(errorMessage))
					{
						client.e();

						throw valritec.AWp.a("CoreException", content);
					}
				}

				client.e();

				throw valritec.AWp.a("CoreException", valritec.Any.Qa(ex));
			}

			// The body from n() is passed through Any.ko with the connection's H attribute. An
			// empty result counts as a failure.
			content = valritec.Any.ko(client.n(), connection.GetAttr(valritec.AFi.H));

			if (valritec.Any.Rx(content))
			{
				client.e();

				throw valritec.AWp.a("CoreException", "Data could not be obtained from {0}", new object[] { url });
			}

			client.e();

			return content;
		}

		/// <summary>
		/// Builds the SOAP action URI from the chosen service contract. For example, "Execute" with
		/// discovery false ends in IOrganizationService/Execute.
		/// </summary>
		protected internal static string m(string operation, bool discovery)
		{
			string action = "";

			if (discovery)
			{
				action = "http://schemas.microsoft.com/xrm/2011/Contracts/Discovery/IDiscoveryService/" + operation;
			}
			else
			{
				action = "http://schemas.microsoft.com/xrm/2011/Contracts/Services/IOrganizationService/" + operation;
			}

			return action;
		}

		protected internal string v(string callerId, string operation, string to, bool discovery)
		{
			// AeV.U supplies the created and expires values at [0] and [1] for the Timestamp
			// element.
			string[] timestamps = valritec.AeV.U();

			if (valritec.Any.Rx(callerId))
			{
				callerId = "00000000-0000-0000-0000-000000000000";
			}

			string action = valritec.AeT.m(operation, discovery);
			string security = this.cgq.GetAttr(valritec.AFi.Yr);
			string timestamp = string.Format(valritec.AeT.i, timestamps[0], timestamps[1]);

			// The signature is appended to the token text only when both the key attribute YE and
			// the identifier attribute YJ are set.
			if (!valritec.Any.Rx(this.cgq.GetAttr(valritec.AFi.YE)) && !valritec.Any.Rx(this.cgq.GetAttr(valritec.AFi.YJ)))
			{
				security += this.BuildSignature(timestamp);
			}

			// Placeholders of y: {0} timestamp, {1} To, {2} security content, {3} a fresh message
			// id per call, {4} action, {5} caller id.
			string header = string.Format(valritec.AeT.y, timestamp, to, security, System.Guid.NewGuid().ToString(), action, callerId);

			return header;
		}

		/// <summary>
		/// The timestamp goes through Any.Qx, Ti.G and Any.QN to give the digest, which is placed
		/// in SignedInfo. Ti.U then signs SignedInfo with the key decoded from YE by Any.Qv. YJ
		/// fills KeyIdentifier.
		/// </summary>
		private string BuildSignature(string timestamp)
		{
			try
			{
				string digest = valritec.Any.QN(valritec.Ti.G(valritec.Any.Qx(timestamp)));
				string signedInfo = string.Format(valritec.AeT.u, digest);
				string signature = valritec.Any.QN(valritec.Ti.U(valritec.Any.Qx(signedInfo), valritec.Any.Qv(this.cgq.GetAttr(valritec.AFi.YE))));

				return string.Format(valritec.AeT.V, signedInfo, signature, this.cgq.GetAttr(valritec.AFi.YJ));
			}
			catch (Exception)
			{
				throw valritec.AWp.a("CoreException", "A security token signature could not be generated.");
			}
		}

		/// <summary>
		/// Parses a describe-entity response with AFW, and a non-empty d() error aborts. For each
		/// source key ending in "name" whose P+"_name" exists among the targets, the target's cgy
		/// is raised to the source's if larger. Every target field is then passed to AeV.O to add a
		/// column.
		/// </summary>
		protected internal static void c(valritec.Ahn columns, valritec.Amj attributes, string response)
		{
			try
			{
				valritec.AFy parser = new valritec.AFW();
				parser.U(response);
				string error = parser.d();

				if (!valritec.Any.Rx(error))
				{
					throw new Exception(error);
				}

				valritec.Ahn sourceFields = parser.x();
				valritec.Ahn targetFields = parser.U();
				valritec.AhU enumerator = sourceFields.j();

				while (enumerator.VE())
				{
					string key = (string)enumerator.Nz();

					if (key.EndsWith("name"))
					{
						valritec.AFm source = (valritec.AFm)sourceFields.t(key);

						if (targetFields.ContainsKey(source.P + "_name"))
						{
							valritec.AFm target = (valritec.AFm)targetFields.t(source.P + "_name");

							if (source.cgy > target.cgy)
							{
								target.cgy = source.cgy;
							}
						}
					}
				}

				enumerator = targetFields.j();

				while (enumerator.VE())
				{
					string key = (string)enumerator.Nz();
					valritec.AFm field = (valritec.AFm)targetFields.t(key);
					valritec.AeV.O(columns, attributes, field.a, field.n, field.G, field.v, field.w, field.i, field.Y, field.h, field.s, field.X, field.cgy, field.c);
				}
			}
			catch (Exception ex)
			{
				// Every exception, including the parser's own error text, is rewrapped as a
				// DescribeEntityException.
				throw valritec.AWp.a("DescribeEntityException", "An error ocurred during response XML parsing: {0}", new object[] { valritec.Any.Qa(ex) });
			}
		}

		protected internal static valritec.Ahn I(valritec.Amj attributes, string response)
		{
			valritec.Ahn columns = new valritec.Ahn();
			string precision = attributes.Vf(valritec.AFi.i);

			if (valritec.Any.Rx(precision))
			{
				throw valritec.AWp.a("DescribeEntityException", "The PricingDecimalPrecision attribute is null or empty.");
			}

			// The precision is stored in the static AeV.L before parsing, so the value is shared
			// by all callers, not kept per call.
			valritec.AeV.L = valritec.Any.RE(precision);
			valritec.AeT.c(columns, attributes, response);

			return columns;
		}

		protected internal static string k(string serverUrl)
		{
			string result = serverUrl + "/XRMServices/2011/Organization.svc";

			return result;
		}

		/// <summary>
		/// Returns the text after the first colon, so "a:Entity" gives "Entity". Text without a
		/// colon is returned unchanged.
		/// </summary>
		protected internal static string Q(string value)
		{
			string result;

			if (value.IndexOf(":") != -1)
			{
				result = valritec.AUB.v(value, value.IndexOf(":") + 1);
			}
			else
			{
				result = value;
			}

			return result;
		}

		/// <summary>
		/// The header template opens soap:Envelope but does not close it. Both body templates end
		/// with the closing tag, so a header and a body are joined into one message.
		/// </summary>
		protected internal static string y = "\n<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\"\n" +
"  xmlns:a=\"http://www.w3.org/2005/08/addressing\"\n" +
"  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" \n" +
"  xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n" +
"  <soap:Header>\n" +
"    <a:Action soap:mustUnderstand=\"1\">\n" +
"    {4}</a:Action>\n" +
"    <CallerId xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts\">{5}</CallerId>\n" +
"    <a:MessageID>\n" +
"    urn:uuid:{3}</a:MessageID>\n" +
"    <a:ReplyTo>\n" +
"      <a:Address>\n" +
"      http://www.w3.org/2005/08/addressing/anonymous</a:Address>\n" +
"    </a:ReplyTo>\n" +
"    <a:To soap:mustUnderstand=\"1\">\n" +
"    {1}</a:To>\n" +
"    <o:Security soap:mustUnderstand=\"1\"\n" +
"    xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">{0}{2}\n" +
"    </o:Security>\n" +
"  </soap:Header>";
		/// <summary>
		/// The Reference URI "#_0" must match the u:Id in template i, and it declares a SHA-1
		/// digest with an HMAC-SHA1 signature.
		/// </summary>
		protected internal static string u = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod><Reference URI=\"#_0\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>{0}</DigestValue></Reference></SignedInfo>";
		/// <summary>
		/// Created and expires get "Z" here, so the values from AeV.U are written without a zone
		/// suffix.
		/// </summary>
		protected internal static string i = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>{0}Z</u:Created><u:Expires>{1}Z</u:Expires></u:Timestamp>";
		protected internal static string V = "\n<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\">{0}\n" +
"  <SignatureValue>{1}</SignatureValue>\n" +
"  <KeyInfo>\n" +
"    <o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\">\n" +
"      <o:KeyIdentifier ValueType=\"http://docs.oasis-open.org/wss/oasis-wss-saml-token-profile-1.0#SAMLAssertionID\">{2}</o:KeyIdentifier>\n" +
"    </o:SecurityTokenReference>\n" +
"  </KeyInfo>\n" +
"</Signature>";
		private static string RetrieveMultipleBody = "\n" +
"  <soap:Body>\n" +
"    <RetrieveMultiple xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
"      <query i:type=\"b:FetchExpression\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n" +
"        <b:Query>{0}\n" +
"        </b:Query>\n" +
"      </query>\n" +
"    </RetrieveMultiple>\n" +
"  </soap:Body>\n" +
"</soap:Envelope>";
		/// <summary>
		/// Placeholders: {0} entity logical name, {1} attribute XML, {2} id, {3} request type, {4}
		/// request name. The c and b prefixes used by BuildAttributes output are declared on
		/// a:Attributes.
		/// </summary>
		protected internal static string cgr = "\n" +
"  <c:OrganizationRequest i:type=\"a:{3}\">\n" +
"    <a:Parameters>\n" +
"      <a:KeyValuePairOfstringanyType>\n" +
"        <b:key>Target</b:key>\n" +
"        <b:value i:type=\"a:Entity\">\n" +
"          <a:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n" +
"{1}\n" +
"          </a:Attributes>\n" +
"          <a:EntityState i:nil=\"true\"/>\n" +
"          <a:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n" +
"          <a:Id>{2}</a:Id>\n" +
"          <a:LogicalName>{0}</a:LogicalName>\n" +
"          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n" +
"        </b:value>\n" +
"      </a:KeyValuePairOfstringanyType>\n" +
"    </a:Parameters>\n" +
"    <a:RequestId i:nil=\"true\" />\n" +
"    <a:RequestName>{4}</a:RequestName>\n" +
"  </c:OrganizationRequest>";
		private static string ExecuteMultipleBody = "\n" +
" <soap:Body>\n" +
"   <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
"     <request i:type=\"a:ExecuteMultipleRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n" +
"       <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n" +
"         <a:KeyValuePairOfstringanyType>\n" +
"           <b:key>Requests</b:key>\n" +
"           <b:value i:type=\"c:OrganizationRequestCollection\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">{0}\n" +
"           </b:value>\n" +
"         </a:KeyValuePairOfstringanyType>\n" +
"         <a:KeyValuePairOfstringanyType>\n" +
"           <b:key>Settings</b:key>\n" +
"           <b:value i:type=\"c:ExecuteMultipleSettings\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">\n" +
"             <c:ContinueOnError>false</c:ContinueOnError>\n" +
"             <c:ReturnResponses>true</c:ReturnResponses>\n" +
"           </b:value>\n" +
"         </a:KeyValuePairOfstringanyType>\n" +
"       </a:Parameters>\n" +
"       <a:RequestId i:nil=\"true\"/>\n" +
"       <a:RequestName>ExecuteMultiple</a:RequestName>\n" +
"     </request>\n" +
"   </Execute>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
		/// <summary>
		/// Filled in BuildAttributeXml with the key and either ValueTemplate or NilValueTemplate.
		/// The c and d prefixes come from the enclosing element or from ValueTemplate.
		/// </summary>
		private static string KeyValuePairTemplate = "\n" +
"               <b:KeyValuePairOfstringanyType>\n" +
"                  <c:key>{0}</c:key>{1}\n" +
"               </b:KeyValuePairOfstringanyType>";
		private static string ValueTemplate = "\n" +
"                  <c:value i:type=\"d:{0}\" xmlns:d=\"{1}\">{2}</c:value>";
		private static string NilValueTemplate = "\n" +
"                  <c:value i:nil=\"true\" />";
	}
}
