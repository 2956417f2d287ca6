/*
 * Fills an operation item with CSV settings read from the connection. After the two helper calls
 * at the top, most blocks copy a connection property onto an item attribute only when KK.aG holds
 * for the item's attribute and fails for the connection value. Blocks that test only the
 * connection side (TrimSpaces, ignoretypes, MaxCellLength, culture) write regardless of what the
 * item holds. Order matters where one setting reads another: IncludeResourceColumns is resolved
 * from the AggregateFiles value left on the item by the block before it.
 */
using System;
using System.Globalization;

using MelmeTro;

namespace dwo230R {
	internal class CsvConnectionSettings {
		public static void Apply(MelmeTro.RSBContext context, cN conn, MelmeTro.RSBItem item) {
			Wa.E(item, conn);
			jZa.C(context, item, (sG)conn);
			// The test reads the double-underscore item attribute, while the value is written
			// under "IncludeSubdirectories" without the prefix; TypeDetectionScheme below works
			// the same way.
			if(KK.aG(item.GetAttr("__IncludeSubdirectories")) && !KK.aG(conn.OP("__IncludeSubdirectories"))) {
				item.SetAttr("IncludeSubdirectories", conn.OP("__IncludeSubdirectories"));
			}
			if(KK.aG(item.GetAttr("location")) && !KK.aG(conn.OP("Location"))) {
				// The written value is the connection's JW() result, not the Location text itself.
				item.SetAttr("location", ((sG)conn).JW());
			}
			if(KK.aG(item.GetAttr("SchemaIniLocation")) && !KK.aG(conn.OP("SchemaIniLocation"))) {
				item.SetAttr("SchemaIniLocation", conn.OP("SchemaIniLocation"));
			}
			if(KK.aG(item.GetAttr("extendedproperties")) && !KK.aG(conn.OP("ExtendedProperties"))) {
				string properties = conn.OP("ExtendedProperties");
				jNl names = new jNl();
				jNl values = new jNl();
				// KK.mi fills parallel name and value lists, and index walks the values in step
				// with the names loop, so each name becomes an attribute holding the value at its
				// position.
				KK.mi(properties, names, values);
				int index = 0;
				foreach(string name in names) {
					item.SetAttr(name, (string)values.W(index++));
				}
			}
			// hdr is true only when both reads through KK.Rk come out true and TypeDetectionScheme
			// does not match "ColumnCount". For example, a ColumnCount scheme makes includeHeaders
			// false, so "false" is written whatever HDR says.
			if(KK.aG(item.GetAttr("hdr"))) {
				bool hdr = KK.Rk(conn.OP("HDR"), true);
				bool includeHeaders = KK.Rk(conn.OP("IncludeColumnHeaders"), true) && !KK.Rd(conn.OP("TypeDetectionScheme"), "ColumnCount");
				item.SetAttr("hdr", KK.at(hdr && includeHeaders));
			}
			if(KK.aG(item.GetAttr("fmt")) && !KK.aG(conn.OP("FMT"))) {
				String format = conn.OP("FMT");
				item.SetAttr("fmt", format);
			}
			if(KK.aG(item.GetAttr("RowScanDepth")) && !KK.aG(conn.OP("RowScanDepth"))) {
				item.SetAttr("RowScanDepth", conn.OP("RowScanDepth"));
			}
			if(KK.aG(item.GetAttr("__TypeDetectionScheme")) && !KK.aG(conn.OP("__TypeDetectionScheme"))) {
				item.SetAttr("TypeDetectionScheme", conn.OP("__TypeDetectionScheme"));
			}
			if(KK.aG(item.GetAttr("PageSize")) && !KK.aG(conn.OP("PageSize"))) {
				item.SetAttr("PageSize", conn.OP("PageSize"));
			}
			if(KK.aG(item.GetAttr("EnablePaging")) && !KK.aG(conn.OP("EnablePaging"))) {
				item.SetAttr("EnablePaging", conn.OP("EnablePaging"));
			}
			if(KK.aG(item.GetAttr("partsize")) && !KK.aG(conn.OP("partsize"))) {
				item.SetAttr("partsize", conn.OP("partsize"));
			}
			if(KK.aG(item.GetAttr("skiptop")) && !KK.aG(conn.OP("skiptop"))) {
				item.SetAttr("skiptop", conn.OP("skiptop"));
			}
			// There is no item-side test here, so a connection value replaces whatever the item
			// already holds.
			if(!KK.aG(conn.OP("TrimSpaces"))) {
				item.SetAttr("TrimSpaces", conn.OP("TrimSpaces"));
			}
			if(KK.aG(item.GetAttr("includeemptyheaders")) && !KK.aG(conn.OP("includeemptyheaders"))) {
				item.SetAttr("includeemptyheaders", conn.OP("includeemptyheaders"));
			}
			if(KK.aG(item.GetAttr("skipheadercomments")) && !KK.aG(conn.OP("skipheadercomments"))) {
				item.SetAttr("skipheadercomments", conn.OP("skipheadercomments"));
			}
			if(KK.aG(item.GetAttr("charset")) && !KK.aG(conn.OP("charset"))) {
				item.SetAttr("charset", conn.OP("charset"));
			}
			if(KK.aG(item.GetAttr("userownumbers")) && !KK.aG(conn.OP("userownumbers"))) {
				item.SetAttr("userownumbers", conn.OP("userownumbers"));
			}
			if(KK.aG(item.GetAttr("excludefileextensions")) && !KK.aG(conn.OP("excludefileextensions"))) {
				item.SetAttr("excludefileextensions", conn.OP("excludefileextensions"));
			}
			if(KK.aG(item.GetAttr("sslmode")) && !KK.aG(conn.OP("sslmode"))) {
				item.SetAttr("sslmode", conn.OP("sslmode"));
			}
			if(KK.aG(item.GetAttr("skipschemaini")) && !KK.aG(conn.OP("skipschemaini"))) {
				item.SetAttr("skipschemaini", conn.OP("skipschemaini"));
			}
			if(KK.aG(item.GetAttr("typedetectionscheme")) && !KK.aG(conn.OP("typedetectionscheme"))) {
				item.SetAttr("typedetectionscheme", conn.OP("typedetectionscheme"));
			}
			if(KK.aG(item.GetAttr("AggregateFiles")) && !KK.aG(conn.OP("AggregateFiles"))) {
				item.SetAttr("AggregateFiles", conn.OP("AggregateFiles"));
			}
			// This reads the item's value after the block above may have filled it, and it becomes
			// the second argument to KK.Rk for IncludeResourceColumns.
			bool aggregateFiles = KK.Rk(item.GetAttr("AggregateFiles"), false);
			if(KK.aG(item.GetAttr("IncludeResourceColumns"))) {
				bool includeResourceColumns = KK.Rk(conn.OP("IncludeResourceColumns"), aggregateFiles);
				item.SetAttr("IncludeResourceColumns", KK.at(includeResourceColumns));
			}
			if(KK.aG(item.GetAttr("MetadataDiscoveryURI")) && !KK.aG(conn.OP("MetadataDiscoveryURI"))) {
				item.SetAttr("MetadataDiscoveryURI", conn.OP("MetadataDiscoveryURI"));
			}
			if(KK.aG(item.GetAttr("QuoteCharacter")) && !KK.aG(conn.OP("QuoteCharacter"))) {
				item.SetAttr("QuoteCharacter", conn.OP("QuoteCharacter"));
			}
			if(KK.aG(item.GetAttr("QuoteEscapeCharacter")) && !KK.aG(conn.OP("QuoteEscapeCharacter"))) {
				item.SetAttr("QuoteEscapeCharacter", conn.OP("QuoteEscapeCharacter"));
			}
			if(KK.aG(item.GetAttr("RowDelimiter")) && !KK.aG(conn.OP("RowDelimiter"))) {
				item.SetAttr("RowDelimiter", conn.OP("RowDelimiter"));
			}
			if(KK.aG(item.GetAttr("PushEmptyValuesAsNull")) && !KK.aG(conn.OP("PushEmptyValuesAsNull"))) {
				item.SetAttr("PushEmptyValuesAsNull", conn.OP("PushEmptyValuesAsNull"));
			}
			if(KK.aG(item.GetAttr("PushNullTextAsNull")) && !KK.aG(conn.OP("PushNullTextAsNull"))) {
				item.SetAttr("PushNullTextAsNull", conn.OP("PushNullTextAsNull"));
			}
			if(KK.aG(item.GetAttr("NullValues")) && !KK.aG(conn.OP("NullValues"))) {
				item.SetAttr("NullValues", conn.OP("NullValues"));
			}
			if(KK.aG(item.GetAttr("IgnoreBlankRows")) && !KK.aG(conn.OP("IgnoreBlankRows"))) {
				item.SetAttr("IgnoreBlankRows", conn.OP("IgnoreBlankRows"));
			}
			if(KK.aG(item.GetAttr("IgnoreIncompleteRows")) && !KK.aG(conn.OP("IgnoreIncompleteRows"))) {
				item.SetAttr("IgnoreIncompleteRows", conn.OP("IgnoreIncompleteRows"));
			}
			if(KK.aG(item.GetAttr("SimpleUploadLimit")) && !KK.aG(conn.OP("SimpleUploadLimit"))) {
				item.SetAttr("SimpleUploadLimit", conn.OP("SimpleUploadLimit"));
			}
			if(KK.aG(item.GetAttr("InsertMode"))) {
				// When UseTempFile passes the connection-side check it overrides the InsertMode
				// property: true gives FilePerBatch and false gives SingleFile. Otherwise
				// InsertMode goes through KK.Rx with "FilePerBatch".
				if(!KK.aG(conn.OP("UseTempFile"))) {
					bool useTempFile = KK.Rk(conn.OP("UseTempFile"), true);
					if(useTempFile) {
						item.SetAttr("InsertMode", "FilePerBatch");
					}
					else {
						item.SetAttr("InsertMode", "SingleFile");
					}
				}
				else {
					item.SetAttr("InsertMode", KK.Rx(conn.OP("InsertMode"), "FilePerBatch"));
				}
			}
			if(KK.aG(item.GetAttr("PathSeparator")) && !KK.aG(conn.OP("PathSeparator"))) {
				item.SetAttr("PathSeparator", conn.OP("PathSeparator"));
			}
			if(KK.aG(item.GetAttr("ColumnCount")) && !KK.aG(conn.OP("ColumnCount"))) {
				item.SetAttr("ColumnCount", conn.OP("ColumnCount"));
			}
			if(KK.aG(item.GetAttr("UseSimpleColumnNames")) && !KK.aG(conn.OP("UseSimpleColumnNames"))) {
				item.SetAttr("UseSimpleColumnNames", conn.OP("UseSimpleColumnNames"));
			}
			if(KK.aG(item.GetAttr("MaxThreads")) && !KK.aG(conn.OP("MaxThreads"))) {
				item.SetAttr("MaxThreads", conn.OP("MaxThreads"));
			}
			// includeFiles is only inspected, never copied. The first pattern lacking either a dot
			// or an asterisk logs a single warning through conn.Of() and the loop stops, so
			// "csv,txt" warns once, on "csv".
			string includeFiles = conn.OP("includeFiles");
			if(!KK.aG(includeFiles) && conn.Of() != null) {
				string[] patterns = KK.mV(includeFiles, true, ",");
				for(int index = 0; index < patterns.Length; index++) {
					string pattern = patterns[index];
					if(!(pattern.Contains(".") && pattern.Contains("*"))) {
						conn.Of().q(1, "", "[Connection: {0}]\t{1}", new String[] { item.GetAttr("ConnectionId"), "The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions." });
						break;
					}
				}
			}
			if(!KK.aG(conn.OP("ignoretypes"))) {
				item.SetAttr("ignoretypes", conn.OP("ignoretypes"));
			}
			if(!KK.aG(conn.OP("MaxCellLength"))) {
				item.SetAttr("MaxCellLength", conn.OP("MaxCellLength"));
			}
			if(KK.aG(item.GetAttr("BatchNamingConvention"))  && !KK.aG(conn.OP("BatchNamingConvention"))) {
				item.SetAttr("BatchNamingConvention", conn.OP("BatchNamingConvention"));
			}
			if(KK.aG(item.GetAttr("CreateBatchFolder")) && !KK.aG(conn.OP("CreateBatchFolder"))) {
				item.SetAttr("CreateBatchFolder", conn.OP("CreateBatchFolder"));
			}
			// Without a culture property, the URI comes from the item or else from the
			// connection's URI, with DataSource used when KK.aG holds for URI. When jZa.Q returns
			// false for it, the current culture's name is written to the item and also applied to
			// the connection's settings object.
			if(!KK.aG(conn.OP("culture"))) {
				item.SetAttr("culture", conn.OP("culture"));
			}
			else {
				string uri;
				if(KK.aG(item.GetAttr("URI"))) {
					uri = KK.aG(conn.OP("URI")) ? conn.OP("DataSource") : conn.OP("URI");
				}
				else {
					uri = item.GetAttr("URI");
				}
				bool hasCulture = jZa.Q(uri);
				if(!hasCulture) {
					string cultureName = CultureInfo.CurrentCulture.Name;
					item.SetAttr("culture", cultureName);
					ZQ settings = ((sG)conn).ae();
					settings.UV(ZQ.cq(cultureName));
				}
			}
		}
	}
}
