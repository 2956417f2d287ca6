/*
 * Fills in an RSBItem's attributes from the da stored in the context under "connection". Nearly
 * every step follows one rule: an item attribute is set from the value nA returns for a matching
 * connection name only when Wv.gm holds for the item's current value and fails for the
 * connection's value. This means values already on the item are kept. A few steps differ:
 * uriseparator is always overwritten, jsonpath uses a fallback chain, DataModel and JSONFormat are
 * upper-cased and checked, and the result-code steps also append to a second attribute. lC.D and
 * QtM.a run at fixed points, so later checks see whatever they leave on the item.
 */
using atvHlF;
using dwo220T;
using GhWQs;
using jExSc;
using quCuD;
using MelmeTro;
using System;
using System.Xml.XPath;
using WQw3W4;
namespace dwo220T
{
	internal class Qyl
	{
		/// <summary>
		/// The context must hold a da under "connection", or the cast throws InvalidCastException.
		/// Attributes are set one at a time, so an exception from the DataModel or JSONFormat check
		/// leaves the earlier attributes already changed.
		/// </summary>
		public static void F(MelmeTro.RSBContext context, MelmeTro.RSBItem item)
		{
			checked
			{
				da connection = (da)context.GetObject("connection");
				// Runs before any defaulting, so every check below tests the item as lC.D leaves
				// it.
				lC.D(item, connection);
				// The check tests the connection's Location value, but the attribute is set from
				// connection.te(), not from that value.
				bool flag = Wv.gm(item.GetAttr("filelocation")) && !Wv.gm(connection.nA("Location"));
				if (flag)
				{
					item.SetAttr("filelocation", connection.te());
				}
				flag = (Wv.gm(item.GetAttr("backwardscompatibilitymode")) && !Wv.gm(connection.nA("BackwardsCompatibilityMode")));
				if (flag)
				{
					item.SetAttr("backwardscompatibilitymode", connection.nA("BackwardsCompatibilityMode"));
				}
				// This step has no check, so any uriseparator already on the item is replaced by
				// what Wv.wf returns for URISeparator and ",".
				item.SetAttr("uriseparator", Wv.wf(connection.nA("URISeparator"), ","));
				flag = (Wv.gm(item.GetAttr("uri")) && !Wv.gm(connection.nA("URI")));
				if (flag)
				{
					item.SetAttr("uri", connection.nA("URI"));
				}
				// Runs after uri is settled and before jsonpath, so QtM.a sees the item's final
				// uri, and the jsonpath check sees anything QtM.a sets.
				QtM.a(context, item, connection);
				// When the check passes, the fallback order is the item's own xpath, then the
				// connection's JSONPath, then its XPath. For example, with no usable item xpath or
				// JSONPath and an XPath of "/root/items", jsonpath becomes "/root/items". If all
				// three fail, the attribute is left as it is.
				flag = Wv.gm(item.GetAttr("jsonpath"));
				if (flag)
				{
					flag = !Wv.gm(item.GetAttr("xpath"));
					if (flag)
					{
						item.SetAttr("jsonpath", item.GetAttr("xpath"));
					}
					else
					{
						flag = !Wv.gm(connection.nA("JSONPath"));
						if (flag)
						{
							item.SetAttr("jsonpath", connection.nA("JSONPath"));
						}
						else
						{
							flag = !Wv.gm(connection.nA("XPath"));
							if (flag)
							{
								item.SetAttr("jsonpath", connection.nA("XPath"));
							}
						}
					}
				}
				flag = (Wv.gm(item.GetAttr("flattenarrays")) && !Wv.gm(connection.nA("FlattenArrays")));
				if (flag)
				{
					item.SetAttr("flattenarrays", connection.nA("FlattenArrays"));
				}
				flag = (Wv.gm(item.GetAttr("flattenobjects")) && !Wv.gm(connection.nA("FlattenObjects")));
				if (flag)
				{
					item.SetAttr("flattenobjects", connection.nA("FlattenObjects"));
				}
				flag = (Wv.gm(item.GetAttr("qualifycolumns")) && !Wv.gm(connection.nA("QualifyColumns")));
				if (flag)
				{
					item.SetAttr("qualifycolumns", connection.nA("QualifyColumns"));
				}
				flag = (Wv.gm(item.GetAttr("dropprefixcount")) && !Wv.gm(connection.nA("DropPrefixCount")));
				if (flag)
				{
					item.SetAttr("dropprefixcount", connection.nA("DropPrefixCount"));
				}
				flag = (Wv.gm(item.GetAttr("datamodel")) && !Wv.gm(connection.nA("DataModel")));
				if (flag)
				{
					// The value is upper-cased before both the check and the store. So
					// "relational" passes and is saved as "RELATIONAL", while "tree" throws an
					// RSBException tagged "ProviderJSON" that names "TREE".
					string dataModel = connection.nA("DataModel").ToUpper();
					flag = (!dataModel.Equals("DOCUMENT") && !dataModel.Equals("FLATTENEDDOCUMENTS") && !dataModel.Equals("RELATIONAL"));
					if (flag)
					{
						throw new MelmeTro.RSBException("ProviderJSON", "Invalid DataModel Specified: " + dataModel);
					}
					item.SetAttr("datamodel", dataModel);
				}
				flag = (Wv.gm(item.GetAttr("jsonformat")) && !Wv.gm(connection.nA("JSONFormat")));
				if (flag)
				{
					// Same check as DataModel, with JSON, JSONROWS and LDJSON as the accepted
					// values; for example, "ldjson" is stored as "LDJSON".
					string jsonFormat = connection.nA("JSONFormat").ToUpper();
					flag = (!jsonFormat.Equals("JSON") && !jsonFormat.Equals("JSONROWS") && !jsonFormat.Equals("LDJSON"));
					if (flag)
					{
						throw new MelmeTro.RSBException("ProviderJSON", "Invalid JSONFormat Specified: " + jsonFormat);
					}
					item.SetAttr("jsonformat", jsonFormat);
				}
				flag = (Wv.gm(item.GetAttr("rowscandepth")) && !Wv.gm(connection.nA("RowScanDepth")));
				if (flag)
				{
					item.SetAttr("rowscandepth", connection.nA("RowScanDepth"));
				}
				flag = (Wv.gm(item.GetAttr("pagesize")) && !Wv.gm(connection.nA("PageSize")));
				if (flag)
				{
					item.SetAttr("pagesize", connection.nA("PageSize"));
				}
				flag = (Wv.gm(item.GetAttr("metadatadiscoveryuri")) && !Wv.gm(connection.nA("MetadataDiscoveryURI")));
				if (flag)
				{
					item.SetAttr("metadatadiscoveryuri", connection.nA("MetadataDiscoveryURI"));
				}
				flag = (Wv.gm(item.GetAttr("tableidentificationoptions")) && !Wv.gm(connection.nA("TableIdentificationOptions")));
				if (flag)
				{
					// Upper-cased but not validated, as are pushkeycolumn and prefixcolumns below.
					item.SetAttr("tableidentificationoptions", connection.nA("TableIdentificationOptions").ToUpper());
				}
				flag = (Wv.gm(item.GetAttr("pushkeycolumn")) && !Wv.gm(connection.nA("PushKeyColumn")));
				if (flag)
				{
					item.SetAttr("pushkeycolumn", connection.nA("PushKeyColumn").ToUpper());
				}
				flag = (Wv.gm(item.GetAttr("keycolumnname")) && !Wv.gm(connection.nA("KeyColumnName")));
				if (flag)
				{
					item.SetAttr("keycolumnname", connection.nA("KeyColumnName"));
				}
				flag = (Wv.gm(item.GetAttr("columnprefixdelimiter")) && !Wv.gm(connection.nA("ColumnPrefixDelimiter")));
				if (flag)
				{
					item.SetAttr("columnprefixdelimiter", connection.nA("ColumnPrefixDelimiter"));
				}
				flag = (Wv.gm(item.GetAttr("prefixcolumns")) && !Wv.gm(connection.nA("PrefixColumns")));
				if (flag)
				{
					item.SetAttr("prefixcolumns", connection.nA("PrefixColumns").ToUpper());
				}
				flag = (Wv.gm(item.GetAttr("pathdelimiter")) && !Wv.gm(connection.nA("PathDelimiter")));
				if (flag)
				{
					item.SetAttr("pathdelimiter", connection.nA("PathDelimiter"));
				}
				flag = (Wv.gm(item.GetAttr("pushrepeatelementname")) && !Wv.gm(connection.nA("PushRepeatElementName")));
				if (flag)
				{
					item.SetAttr("pushrepeatelementname", connection.nA("PushRepeatElementName"));
				}
				// The names differ here: roottablename is filled from the connection's TableName.
				flag = (Wv.gm(item.GetAttr("roottablename")) && !Wv.gm(connection.nA("TableName")));
				if (flag)
				{
					item.SetAttr("roottablename", connection.nA("TableName"));
				}
				flag = (Wv.gm(item.GetAttr("enablepaging")) && !Wv.gm(connection.nA("enablepaging")));
				if (flag)
				{
					item.SetAttr("enablepaging", connection.nA("enablepaging"));
				}
				flag = (Wv.gm(item.GetAttr("sorttablecolumns")) && !Wv.gm(connection.nA("sorttablecolumns")));
				if (flag)
				{
					item.SetAttr("sorttablecolumns", connection.nA("sorttablecolumns"));
				}
				flag = (Wv.gm(item.GetAttr("sorttablecolumnsordinal")) && !Wv.gm(connection.nA("sorttablecolumnsordinal")));
				if (flag)
				{
					item.SetAttr("sorttablecolumnsordinal", connection.nA("sorttablecolumnsordinal"));
				}
				flag = (Wv.gm(item.GetAttr("includeresourcecolumns")) && !Wv.gm(connection.nA("includeresourcecolumns")));
				if (flag)
				{
					item.SetAttr("includeresourcecolumns", connection.nA("includeresourcecolumns"));
				}
				flag = (Wv.gm(item.GetAttr("encodepostdata")) && !Wv.gm(connection.nA("encodepostdata")));
				if (flag)
				{
					item.SetAttr("encodepostdata", connection.nA("encodepostdata"));
				}
				flag = (Wv.gm(item.GetAttr("generateschemaoptions")) && !Wv.gm(connection.nA("generateschemaoptions")));
				if (flag)
				{
					item.SetAttr("generateschemaoptions", connection.nA("generateschemaoptions"));
				}
				flag = (Wv.gm(item.GetAttr("typedetectionscheme")) && !Wv.gm(connection.nA("typedetectionscheme")));
				if (flag)
				{
					item.SetAttr("typedetectionscheme", connection.nA("typedetectionscheme"));
				}
				flag = (Wv.gm(item.GetAttr("flattenrowlimit")) && !Wv.gm(connection.nA("flattenrowlimit")));
				if (flag)
				{
					item.SetAttr("flattenrowlimit", connection.nA("flattenrowlimit"));
				}
				flag = (Wv.gm(item.GetAttr("pushrowsfornullrepeat")) && !Wv.gm(connection.nA("pushrowsfornullrepeat")));
				if (flag)
				{
					item.SetAttr("pushrowsfornullrepeat", connection.nA("pushrowsfornullrepeat"));
				}
				string resultCodeXPath = connection.nA("resultcodexpath");
				flag = (Wv.gm(item.GetAttr("resultcodexpath")) && !Wv.gm(resultCodeXPath));
				if (flag)
				{
					// When copied, the value is also passed to AppendAttr under errorcodepath; the
					// resultsuccesscode step below does the same with successcodepath.
					item.SetAttr("resultcodexpath", resultCodeXPath);
					item.AppendAttr("errorcodepath", resultCodeXPath);
				}
				string resultSuccessCode = connection.nA("resultsuccesscode");
				flag = (Wv.gm(item.GetAttr("resultsuccesscode")) && !Wv.gm(resultSuccessCode));
				if (flag)
				{
					item.SetAttr("resultsuccesscode", resultSuccessCode);
					item.AppendAttr("successcodepath", resultSuccessCode);
				}
				string errorMessageXPath = connection.nA("");
				flag = (Wv.gm(item.GetAttr("errormsgxpath")) && !Wv.gm(errorMessageXPath));
				if (flag)
				{
					item.SetAttr("errormsgxpath", errorMessageXPath);
					item.AppendAttr("errormessagepath", errorMessageXPath);
				}
				flag = (Wv.gm(item.GetAttr("accept")) && !Wv.gm(connection.nA("Accept")));
				if (flag)
				{
					item.SetAttr("accept", connection.nA("Accept"));
				}
				flag = (Wv.gm(item.GetAttr("acceptcontenttype")) && !Wv.gm(connection.nA("AcceptContentType")));
				if (flag)
				{
					item.SetAttr("acceptcontenttype", connection.nA("AcceptContentType"));
				}
				flag = (Wv.gm(item.GetAttr("ignorecontenttype")) && !Wv.gm(connection.nA("ignorecontenttype")));
				if (flag)
				{
					item.SetAttr("ignorecontenttype", connection.nA("IgnoreContentType"));
				}
				flag = (Wv.gm(item.GetAttr("followredirects")) && !Wv.gm(connection.nA("FollowRedirects")));
				if (flag)
				{
					item.SetAttr("followredirects", connection.nA("FollowRedirects"));
				}
			}
		}
	}
}
