/*
 * Qzg.wZ fills an item's attributes from the "connection" object held in the context. For most
 * settings the item's own value wins: a connection value is copied only when Wv.gm holds for the
 * item attribute and not for the connection value. A few steps ignore that rule: lC.D and QtM.a
 * run on every call, uriseparator is always overwritten, and connectionid is set whenever the
 * connection has _userconnection. DataModel and XMLFormat are checked against allowed values
 * before being copied.
 */
using System;

namespace dwo220T
{
	class Qzg
	{
		/// <summary>
        /// Sets the items context to include necessary operator from the connection that are not already set.
        /// </summary>
		public static void wZ(MelmeTro.RSBContext ctx, MelmeTro.RSBItem i)
		{
			// This cast throws InvalidCastException when the stored connection object is not a da.
			da cnn = (da)ctx.GetObject("connection");
			
			// lC.D runs before any of the copies, so any attribute it sets on the item counts as
			// already set and is not replaced below.
			lC.D(i, cnn);
			if (!Wv.gm(cnn.nA("_userconnection")))
				i.SetAttr("connectionid", cnn.nA("_userconnection"));

			if (Wv.gm(i.GetAttr("filelocation")) && !Wv.gm(cnn.nA("Location")))
				i.SetAttr("filelocation", ((Mx)cnn).te());
			

			if (Wv.gm(i.GetAttr("backwardscompatibilitymode")) && !Wv.gm(cnn.nA("BackwardsCompatibilityMode")))
				i.SetAttr("backwardscompatibilitymode", cnn.nA("BackwardsCompatibilityMode"));
			
			// Unlike the other settings, this replaces any existing item value, and it takes ","
			// as the second argument of Wv.wf.
			i.SetAttr("uriseparator", Wv.wf(cnn.nA("URISeparator"), ","));
			
			if  (Wv.gm(i.GetAttr("uri")) && !Wv.gm(cnn.nA("URI")))
				i.SetAttr("uri", cnn.nA("URI"));
			
			// QtM.a runs after the uri copy, so it sees the uri inherited from the connection.
			QtM.a(ctx, i, cnn);
			
			if (Wv.gm(i.GetAttr("xpath")) && !Wv.gm(cnn.nA("XPath")))
				i.SetAttr("xpath", cnn.nA("XPath"));

			if (Wv.gm(i.GetAttr("flattenarrays")) && !Wv.gm(cnn.nA("FlattenArrays")))
				i.SetAttr("flattenarrays", cnn.nA("FlattenArrays"));

			if (Wv.gm(i.GetAttr("flattenobjects")) && !Wv.gm(cnn.nA("FlattenObjects")))
				i.SetAttr("flattenobjects", cnn.nA("FlattenObjects"));

			if (Wv.gm(i.GetAttr("qualifycolumns")) && !Wv.gm(cnn.nA("QualifyColumns")))
				i.SetAttr("qualifycolumns", cnn.nA("QualifyColumns"));

			if (Wv.gm(i.GetAttr("dropprefixcount")) && !Wv.gm(cnn.nA("DropPrefixCount")))
				i.SetAttr("dropprefixcount", cnn.nA("DropPrefixCount"));

			if (Wv.gm(i.GetAttr("datamodel")) && !Wv.gm(cnn.nA("DataModel")))
			{
				// DataModel is upper-cased and must equal QzP.v, QzP.g or QzP.y, or an
				// RSBException is thrown. The check applies only to a value taken from the
				// connection, not to one already on the item.
				string dm = cnn.nA("DataModel").ToUpper();
				if (!dm.ToUpper().Equals(QzP.v) && !dm.ToUpper().Equals(QzP.g) && !dm.ToUpper().Equals(QzP.y))
					throw new MelmeTro.RSBException("JSONStreamTablesParser", "Invalid DataModel Specified: " + dm);
				i.SetAttr("datamodel", dm);
			}

			if (Wv.gm(i.GetAttr("pushattributes")) && !Wv.gm(cnn.nA("PushAttributes")))
				i.SetAttr("pushattributes", cnn.nA("PushAttributes"));

			if (Wv.gm(i.GetAttr("xmlformat")) && !Wv.gm(cnn.nA("XMLFormat")))
			{
				string xmlf = cnn.nA("XMLFormat").ToUpper();
				// Only XML and XMLTABLE are accepted; as with DataModel, a value the item already
				// has is not checked.
				if (!xmlf.Equals("XML") && !xmlf.Equals("XMLTABLE"))
					throw new MelmeTro.RSBException("ProviderXML", "Invalid XMLFormat Specified: " + xmlf);
				i.SetAttr("xmlformat", xmlf);
			}

			if (Wv.gm(i.GetAttr("rowscandepth")) && !Wv.gm(cnn.nA("RowScanDepth")))
				i.SetAttr("rowscandepth", cnn.nA("RowScanDepth"));	
		
			if (Wv.gm(i.GetAttr("pagesize")) && !Wv.gm(cnn.nA("PageSize")))
				i.SetAttr("pagesize", cnn.nA("PageSize"));	

			if (Wv.gm(i.GetAttr("typedetectionscheme")) && !Wv.gm(cnn.nA("typedetectionscheme")))
				i.SetAttr("typedetectionscheme", cnn.nA("typedetectionscheme"));

			if (Wv.gm(i.GetAttr("metadatadiscoveryuri")) && !Wv.gm(cnn.nA("MetadataDiscoveryURI")))
				i.SetAttr("metadatadiscoveryuri", cnn.nA("MetadataDiscoveryURI"));
			
			if (Wv.gm(i.GetAttr("tableidentificationoptions")) && !Wv.gm(cnn.nA("TableIdentificationOptions")))
				i.SetAttr("tableidentificationoptions", cnn.nA("TableIdentificationOptions").ToUpper());
			
			if (Wv.gm(i.GetAttr("pushkeycolumn")) && !Wv.gm(cnn.nA("PushKeyColumn")))
				i.SetAttr("pushkeycolumn", cnn.nA("PushKeyColumn").ToUpper());

			if (Wv.gm(i.GetAttr("keycolumnname")) && !Wv.gm(cnn.nA("KeyColumnName")))
				i.SetAttr("keycolumnname", cnn.nA("KeyColumnName"));

			if (Wv.gm(i.GetAttr("columnprefixdelimiter")) && !Wv.gm(cnn.nA("ColumnPrefixDelimiter")))
				i.SetAttr("columnprefixdelimiter", cnn.nA("ColumnPrefixDelimiter"));

			if (Wv.gm(i.GetAttr("prefixcolumns")) && !Wv.gm(cnn.nA("PrefixColumns")))
				i.SetAttr("prefixcolumns", cnn.nA("PrefixColumns").ToUpper());

			if (Wv.gm(i.GetAttr("pathdelimiter")) && !Wv.gm(cnn.nA("PathDelimiter")))
				i.SetAttr("pathdelimiter", cnn.nA("PathDelimiter"));
			
			if (Wv.gm(i.GetAttr("identifyaggregates")) && !Wv.gm(cnn.nA("IdentifyAggregates")))
				i.SetAttr("identifyaggregates", (cnn.nA("IdentifyAggregates")));
			
			if (Wv.gm(i.GetAttr("roottablename")) && !Wv.gm(cnn.nA("TableName")))
				i.SetAttr("roottablename", (cnn.nA("TableName")));
			
			if (Wv.gm(i.GetAttr("enablepaging")) && !Wv.gm(cnn.nA("enablepaging")))
				i.SetAttr("enablepaging", (cnn.nA("enablepaging")));

			if (Wv.gm(i.GetAttr("sorttablecolumns")) && !Wv.gm(cnn.nA("sorttablecolumns")))
				i.SetAttr("sorttablecolumns", (cnn.nA("sorttablecolumns")));

			if (Wv.gm(i.GetAttr("sorttablecolumnsordinal")) && !Wv.gm(cnn.nA("sorttablecolumnsordinal")))
				i.SetAttr("sorttablecolumnsordinal", cnn.nA("sorttablecolumnsordinal"));

			if (Wv.gm(i.GetAttr("includeresourcecolumns")) && !Wv.gm(cnn.nA("includeresourcecolumns")))
				i.SetAttr("includeresourcecolumns", cnn.nA("includeresourcecolumns"));

			if (Wv.gm(i.GetAttr("generateschemaoptions")) && !Wv.gm(cnn.nA("generateschemaoptions")))
				i.SetAttr("generateschemaoptions", cnn.nA("generateschemaoptions"));
			
			if (Wv.gm(i.GetAttr("ignorecontenttype")) && !Wv.gm(cnn.nA("IgnoreContentType")))
				i.SetAttr("ignorecontenttype", cnn.nA("IgnoreContentType"));

			if (Wv.gm(i.GetAttr("flattenrowlimit")) && !Wv.gm(cnn.nA("flattenrowlimit")))
				i.SetAttr("flattenrowlimit", cnn.nA("flattenrowlimit"));
			
			if (Wv.gm(i.GetAttr("accept")) && !Wv.gm(cnn.nA("Accept")))
				i.SetAttr("accept", cnn.nA("Accept"));
			
			if (Wv.gm(i.GetAttr("acceptcontenttype")) && !Wv.gm(cnn.nA("AcceptContentType")))
				i.SetAttr("acceptcontenttype", cnn.nA("AcceptContentType"));
			
			if (Wv.gm(i.GetAttr("encodepostdata")) && !Wv.gm(cnn.nA("encodepostdata")))
				i.SetAttr("encodepostdata", cnn.nA("encodepostdata"));
			
			if (Wv.gm(i.GetAttr("followredirects")) && !Wv.gm(cnn.nA("FollowRedirects")))
				i.SetAttr("followredirects", cnn.nA("FollowRedirects"));
		}
	}
}
