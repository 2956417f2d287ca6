/*
 * Fills the request input f from the properties of the context's "connection" entry. After JPW.qq
 * runs on both, each option is copied from a named connection property into f under a lowercase
 * key. Most copies happen only when Jve.Nj holds for f's current value and not for the
 * connection's value, so a value f already holds takes precedence over the connection. A few
 * entries are written regardless, DataModel and XMLFormat are checked against fixed sets of
 * allowed values and throw Jsn otherwise, and some values are upper-cased on the way. ePa.h runs
 * midway, after the uri entry is settled and before xpath.
 */
namespace dvo220Y {
	using System;

	internal class Ygi {
		/// <summary>
		/// Expects c to hold a JhF under "connection", since the cast and every later Oy call rely
		/// on it.
		/// </summary>
		public static void V(goQ c, eWP f) {
			JhF connection = (JhF) c.aD("connection");
			JPW.qq(f, connection);
			string dataModel, xmlFormat;
			// Unlike the options below, connectionid overwrites whatever f holds whenever
			// _userconnection passes the check.
			bool flag = Jve.Nj(connection.Oy("_userconnection"));

			if(!flag) {
				f.vC("connectionid", connection.Oy("_userconnection"));
			}

			// Each block follows one rule: flag is false only when f's entry satisfies Jve.Nj and
			// the connection property does not, and only then is the property copied.
			flag = !Jve.Nj(f.aa("filelocation")) || Jve.Nj(connection.Oy("Location"));

			if(!flag) {
				// The Location property only gates this step; the value written comes from nK on
				// the same connection viewed as JFF.
				f.vC("filelocation", ((JFF) (object) connection).nK());
			}

			flag = !Jve.Nj(f.aa("backwardscompatibilitymode")) || Jve.Nj(connection.Oy("BackwardsCompatibilityMode"));

			if(!flag) {
				f.vC("backwardscompatibilitymode", connection.Oy("BackwardsCompatibilityMode"));
			}

			// Always written, with "," passed to Jve.eF as the fallback for URISeparator, so a
			// value already in f is replaced.
			f.vC("uriseparator", Jve.eF(connection.Oy("URISeparator"), ","));
			flag = !Jve.Nj(f.aa("uri")) || Jve.Nj(connection.Oy("URI"));

			if(!flag) {
				f.vC("uri", connection.Oy("URI"));
			}

			// Sits after the uri step, so ePa.h sees any uri just copied from the connection.
			ePa.h(c, f, connection);
			flag = !Jve.Nj(f.aa("xpath")) || Jve.Nj(connection.Oy("XPath"));

			if(!flag) {
				f.vC("xpath", connection.Oy("XPath"));
			}

			flag = !Jve.Nj(f.aa("flattenarrays")) || Jve.Nj(connection.Oy("FlattenArrays"));

			if(!flag) {
				f.vC("flattenarrays", connection.Oy("FlattenArrays"));
			}

			flag = !Jve.Nj(f.aa("flattenobjects")) || Jve.Nj(connection.Oy("FlattenObjects"));

			if(!flag) {
				f.vC("flattenobjects", connection.Oy("FlattenObjects"));
			}

			flag = !Jve.Nj(f.aa("qualifycolumns")) || Jve.Nj(connection.Oy("QualifyColumns"));

			if(!flag) {
				f.vC("qualifycolumns", connection.Oy("QualifyColumns"));
			}

			flag = !Jve.Nj(f.aa("dropprefixcount")) || Jve.Nj(connection.Oy("DropPrefixCount"));

			if(!flag) {
				f.vC("dropprefixcount", connection.Oy("DropPrefixCount"));
			}

			flag = !Jve.Nj(f.aa("datamodel")) || Jve.Nj(connection.Oy("DataModel"));

			if(!flag) {
				// Upper-cased before the check, so the comparison against the three Ygt values
				// ignores the case the property was given in.
				dataModel = connection.Oy("DataModel").ToUpper();
				flag = dataModel.ToUpper().Equals(Ygt.d) || dataModel.ToUpper().Equals(Ygt.x) || dataModel.ToUpper().Equals(Ygt.F);

				if(!flag) {
					// An unmatched DataModel stops V with Jsn, and none of the later options are
					// copied.
					throw new Jsn("JSONStreamTablesParser", "Invalid DataModel Specified: " + dataModel);
				}

				f.vC("datamodel", dataModel);
			}

			flag = !Jve.Nj(f.aa("pushattributes")) || Jve.Nj(connection.Oy("PushAttributes"));

			if(!flag) {
				f.vC("pushattributes", connection.Oy("PushAttributes"));
			}

			flag = !Jve.Nj(f.aa("xmlformat")) || Jve.Nj(connection.Oy("XMLFormat"));

			if(!flag) {
				// Example: "xmltable" becomes "XMLTABLE" and is accepted; "csv" becomes "CSV" and
				// throws Jsn.
				xmlFormat = connection.Oy("XMLFormat").ToUpper();
				flag = xmlFormat.Equals("XML") || xmlFormat.Equals("XMLTABLE");

				if(!flag) {
					throw new Jsn("ProviderXML", "Invalid XMLFormat Specified: " + xmlFormat);
				}

				f.vC("xmlformat", xmlFormat);
			}

			flag = !Jve.Nj(f.aa("rowscandepth")) || Jve.Nj(connection.Oy("RowScanDepth"));

			if(!flag) {
				f.vC("rowscandepth", connection.Oy("RowScanDepth"));
			}

			flag = !Jve.Nj(f.aa("pagesize")) || Jve.Nj(connection.Oy("PageSize"));

			if(!flag) {
				f.vC("pagesize", connection.Oy("PageSize"));
			}

			flag = !Jve.Nj(f.aa("typedetectionscheme")) || Jve.Nj(connection.Oy("typedetectionscheme"));

			if(!flag) {
				f.vC("typedetectionscheme", connection.Oy("typedetectionscheme"));
			}

			flag = !Jve.Nj(f.aa("metadatadiscoveryuri")) || Jve.Nj(connection.Oy("MetadataDiscoveryURI"));

			if(!flag) {
				f.vC("metadatadiscoveryuri", connection.Oy("MetadataDiscoveryURI"));
			}

			flag = !Jve.Nj(f.aa("tableidentificationoptions")) || Jve.Nj(connection.Oy("TableIdentificationOptions"));

			if(!flag) {
				// TableIdentificationOptions, PushKeyColumn and PrefixColumns are stored
				// upper-cased; other values go in as given.
				f.vC("tableidentificationoptions", connection.Oy("TableIdentificationOptions").ToUpper());
			}

			flag = !Jve.Nj(f.aa("pushkeycolumn")) || Jve.Nj(connection.Oy("PushKeyColumn"));

			if(!flag) {
				f.vC("pushkeycolumn", connection.Oy("PushKeyColumn").ToUpper());
			}

			flag = !Jve.Nj(f.aa("keycolumnname")) || Jve.Nj(connection.Oy("KeyColumnName"));

			if(!flag) {
				f.vC("keycolumnname", connection.Oy("KeyColumnName"));
			}

			flag = !Jve.Nj(f.aa("columnprefixdelimiter")) || Jve.Nj(connection.Oy("ColumnPrefixDelimiter"));

			if(!flag) {
				f.vC("columnprefixdelimiter", connection.Oy("ColumnPrefixDelimiter"));
			}

			flag = !Jve.Nj(f.aa("prefixcolumns")) || Jve.Nj(connection.Oy("PrefixColumns"));

			if(!flag) {
				f.vC("prefixcolumns", connection.Oy("PrefixColumns").ToUpper());
			}

			flag = !Jve.Nj(f.aa("pathdelimiter")) || Jve.Nj(connection.Oy("PathDelimiter"));

			if(!flag) {
				f.vC("pathdelimiter", connection.Oy("PathDelimiter"));
			}

			flag = !Jve.Nj(f.aa("identifyaggregates")) || Jve.Nj(connection.Oy("IdentifyAggregates"));

			if(!flag) {
				f.vC("identifyaggregates", connection.Oy("IdentifyAggregates"));
			}

			// The root table name is read from the TableName property, not from a property named
			// like its key.
			flag = !Jve.Nj(f.aa("roottablename")) || Jve.Nj(connection.Oy("TableName"));

			if(!flag) {
				f.vC("roottablename", connection.Oy("TableName"));
			}

			flag = !Jve.Nj(f.aa("enablepaging")) || Jve.Nj(connection.Oy("enablepaging"));

			if(!flag) {
				f.vC("enablepaging", connection.Oy("enablepaging"));
			}

			flag = !Jve.Nj(f.aa("sorttablecolumns")) || Jve.Nj(connection.Oy("sorttablecolumns"));

			if(!flag) {
				f.vC("sorttablecolumns", connection.Oy("sorttablecolumns"));
			}

			flag = !Jve.Nj(f.aa("sorttablecolumnsordinal")) || Jve.Nj(connection.Oy("sorttablecolumnsordinal"));

			if(!flag) {
				f.vC("sorttablecolumnsordinal", connection.Oy("sorttablecolumnsordinal"));
			}

			flag = !Jve.Nj(f.aa("includeresourcecolumns")) || Jve.Nj(connection.Oy("includeresourcecolumns"));

			if(!flag) {
				f.vC("includeresourcecolumns", connection.Oy("includeresourcecolumns"));
			}

			flag = !Jve.Nj(f.aa("generateschemaoptions")) || Jve.Nj(connection.Oy("generateschemaoptions"));

			if(!flag) {
				f.vC("generateschemaoptions", connection.Oy("generateschemaoptions"));
			}

			flag = !Jve.Nj(f.aa("ignorecontenttype")) || Jve.Nj(connection.Oy("IgnoreContentType"));

			if(!flag) {
				f.vC("ignorecontenttype", connection.Oy("IgnoreContentType"));
			}

			flag = !Jve.Nj(f.aa("flattenrowlimit")) || Jve.Nj(connection.Oy("flattenrowlimit"));

			if(!flag) {
				f.vC("flattenrowlimit", connection.Oy("flattenrowlimit"));
			}

			flag = !Jve.Nj(f.aa("accept")) || Jve.Nj(connection.Oy("Accept"));

			if(!flag) {
				f.vC("accept", connection.Oy("Accept"));
			}

			flag = !Jve.Nj(f.aa("acceptcontenttype")) || Jve.Nj(connection.Oy("AcceptContentType"));

			if(!flag) {
				f.vC("acceptcontenttype", connection.Oy("AcceptContentType"));
			}

			flag = !Jve.Nj(f.aa("encodepostdata")) || Jve.Nj(connection.Oy("encodepostdata"));

			if(!flag) {
				f.vC("encodepostdata", connection.Oy("encodepostdata"));
			}

			flag = !Jve.Nj(f.aa("followredirects")) || Jve.Nj(connection.Oy("FollowRedirects"));

			if(!flag) {
				f.vC("followredirects", connection.Oy("FollowRedirects"));
			}
		}
	}
}
