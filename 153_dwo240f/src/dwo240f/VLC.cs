/*
 * Fills attributes on item b from the kE object stored under "connection" in the context. After
 * IO.a runs, most settings follow one pattern: the connection value is copied into b's lowercase
 * attribute only when LA.Gh holds for b's current attribute and does not hold for the connection
 * value. A few settings are handled differently. DataModel and XMLFormat are upper-cased and must
 * be one of their allowed values or an exception is thrown. Several others are stored upper-cased,
 * and FollowRedirects becomes a numeric code.
 */
using System;
using System.Data.Common;
using System.Xml.XPath;

using dwo240f;

namespace dwo240f
{
    class VLC
    {
        /// <summary>
        /// Changes b in place and returns nothing. It throws MelmeTro.RSBException for a DataModel
        /// or XMLFormat outside its allowed set, and anything already written to b before the throw
        /// stays written.
        /// </summary>
        public static void F(MelmeTro.RSBContext a, MelmeTro.RSBItem b)
        {
            // This is a direct cast, so any other type stored under "connection" throws
            // InvalidCastException here before anything is copied.
            kE c = (kE)a.GetObject("connection");
            // IO.a runs before any copying, so every LA.Gh test on b's attributes below sees
            // whatever it leaves in b.
            IO.a(b, c);

            // Unlike the blocks below, connectionid does not depend on b's current value; only the
            // _userconnection value decides.
            if (!LA.Gh(c.Wu("_userconnection")))
            {
                b.SetAttr("connectionid", c.Wu("_userconnection"));
            }

            // The test reads the connection's Location setting, but the stored value comes from
            // c.BR(), not from Location itself.
            if (LA.Gh(b.GetAttr("filelocation")) && LA.Gh(c.Wu("Location")) == false)
            {
                b.SetAttr("filelocation", c.BR());
            }

            if (LA.Gh(b.GetAttr("backwardscompatibilitymode")) && LA.Gh(c.Wu("BackwardsCompatibilityMode")) == false)
            {
                b.SetAttr("backwardscompatibilitymode", c.Wu("BackwardsCompatibilityMode"));
            }

            // This is set with no condition, so any uriseparator b already had is replaced by
            // LA.LU of the URISeparator setting and ",".
            b.SetAttr("uriseparator", LA.LU(c.Wu("URISeparator"), ","));

            if (LA.Gh(b.GetAttr("uri")) && LA.Gh(c.Wu("URI")) == false)
            {
                b.SetAttr("uri", c.Wu("URI"));
            }

            // VVI.x runs after filelocation, backwardscompatibilitymode, uriseparator and uri are
            // settled on b and before the remaining settings are copied. It can therefore see the
            // former but not the latter.
            VVI.x(a, b, c);


            if (LA.Gh(b.GetAttr("xpath")) && LA.Gh(c.Wu("XPath")) == false)
            {
                b.SetAttr("xpath", c.Wu("XPath"));
            }
            if (LA.Gh(b.GetAttr("flattenarrays")) && LA.Gh(c.Wu("FlattenArrays")) == false)
            {
                b.SetAttr("flattenarrays", c.Wu("FlattenArrays"));
            }
            if (LA.Gh(b.GetAttr("flattenobjects")) && LA.Gh(c.Wu("FlattenObjects")) == false)
            {
                b.SetAttr("flattenobjects", c.Wu("FlattenObjects"));
            }
            if (LA.Gh(b.GetAttr("qualifycolumns")) && LA.Gh(c.Wu("QualifyColumns")) == false)
            {
                b.SetAttr("qualifycolumns", c.Wu("QualifyColumns"));
            }
            if (LA.Gh(b.GetAttr("dropprefixcount")) && LA.Gh(c.Wu("DropPrefixCount")) == false)
            {
                b.SetAttr("dropprefixcount", c.Wu("DropPrefixCount"));
            }

            // DataModel is checked only when it is about to be copied. When LA.Gh does not hold
            // for b's datamodel, b's value is kept without any check.
            if (LA.Gh(b.GetAttr("datamodel")) && LA.Gh(c.Wu("DataModel")) == false)
            {
                // The value is upper-cased before the check, so "relational" and "Relational" are
                // stored the same way. The upper-cased form is what gets compared with the three
                // VLT constants.
                string dataModelVal = c.Wu("DataModel").ToUpper();
                if (!dataModelVal.ToUpper().Equals(VLT.dte)
                    && !dataModelVal.ToUpper().Equals(VLT.B)
                    && !dataModelVal.ToUpper().Equals(VLT.dtf))
                {
                    throw new MelmeTro.RSBException("JSONStreamTablesParser", "Invalid DataModel Specified: " + dataModelVal);
                }
                b.SetAttr("datamodel", dataModelVal);
            }

            if (LA.Gh(b.GetAttr("pushattributes")) && LA.Gh(c.Wu("PushAttributes")) == false)
            {
                b.SetAttr("pushattributes", c.Wu("PushAttributes"));
            }

            // Only XML or XMLTABLE are accepted, in any letter case: "xmlTable" is stored as
            // "XMLTABLE", while "JSON" throws with the upper-cased value in the message.
            if (LA.Gh(b.GetAttr("xmlformat")) && LA.Gh(c.Wu("XMLFormat")) == false)
            {
                String s = c.Wu("XMLFormat").ToUpper();
                if (!s.Equals("XML") && !s.Equals("XMLTABLE"))
                {
                    throw new MelmeTro.RSBException("ProviderXML", "Invalid XMLFormat Specified: " + s);
                }
                b.SetAttr("xmlformat", s);
            }
            if (LA.Gh(b.GetAttr("rowscandepth")) && LA.Gh(c.Wu("RowScanDepth")) == false)
            {

                b.SetAttr("rowscandepth", c.Wu("RowScanDepth"));
            }
            if (LA.Gh(b.GetAttr("pagesize")) && LA.Gh(c.Wu("PageSize")) == false)
            {
                b.SetAttr("pagesize", c.Wu("PageSize"));
            }
            if (LA.Gh(b.GetAttr("typedetectionscheme")) && LA.Gh(c.Wu("typedetectionscheme")) == false)
            {
                b.SetAttr("typedetectionscheme", c.Wu("typedetectionscheme"));
            }


            if (LA.Gh(b.GetAttr("metadatadiscoveryuri")) && LA.Gh(c.Wu("MetadataDiscoveryURI")) == false)
            {
                b.SetAttr("metadatadiscoveryuri", c.Wu("MetadataDiscoveryURI"));
            }

            // This block and the PushKeyColumn and PrefixColumns blocks store the setting
            // upper-cased, unlike the plain copies around them.
            if (LA.Gh(b.GetAttr("tableidentificationoptions")) && LA.Gh(c.Wu("TableIdentificationOptions")) == false)
            {
                b.SetAttr("tableidentificationoptions", c.Wu("TableIdentificationOptions").ToUpper());
            }
            if (LA.Gh(b.GetAttr("pushkeycolumn")) && LA.Gh(c.Wu("PushKeyColumn")) == false)
            {
                b.SetAttr("pushkeycolumn", c.Wu("PushKeyColumn").ToUpper());
            }
            if (LA.Gh(b.GetAttr("keycolumnname")) && LA.Gh(c.Wu("KeyColumnName")) == false)
            {
                b.SetAttr("keycolumnname", c.Wu("KeyColumnName"));
            }
            if (LA.Gh(b.GetAttr("columnprefixdelimiter")) && LA.Gh(c.Wu("ColumnPrefixDelimiter")) == false)
            {
                b.SetAttr("columnprefixdelimiter", c.Wu("ColumnPrefixDelimiter"));
            }
            if (LA.Gh(b.GetAttr("prefixcolumns")) && LA.Gh(c.Wu("PrefixColumns")) == false)
            {
                b.SetAttr("prefixcolumns", c.Wu("PrefixColumns").ToUpper());
            }
            if (LA.Gh(b.GetAttr("pathdelimiter")) && LA.Gh(c.Wu("PathDelimiter")) == false)
            {
                b.SetAttr("pathdelimiter", c.Wu("PathDelimiter"));
            }
            if (LA.Gh(b.GetAttr("identifyaggregates")) && LA.Gh(c.Wu("IdentifyAggregates")) == false)
            {
                b.SetAttr("identifyaggregates", c.Wu("IdentifyAggregates"));
            }

            // The names differ here: the connection's TableName fills b's roottablename.
            if (LA.Gh(b.GetAttr("roottablename")) && LA.Gh(c.Wu("TableName")) == false)
            {
                b.SetAttr("roottablename", c.Wu("TableName"));
            }

            if (LA.Gh(b.GetAttr("enablepaging")) && LA.Gh(c.Wu("enablepaging")) == false) {
                b.SetAttr("enablepaging", c.Wu("enablepaging"));
            }

            if (LA.Gh(b.GetAttr("sorttablecolumns")) && LA.Gh(c.Wu("sorttablecolumns")) == false) {
                b.SetAttr("sorttablecolumns", c.Wu("sorttablecolumns"));
            }

            if (LA.Gh(b.GetAttr("sorttablecolumnsordinal")) && LA.Gh(c.Wu("sorttablecolumnsordinal")) == false) {
                b.SetAttr("sorttablecolumnsordinal", c.Wu("sorttablecolumnsordinal"));
            }



            if (LA.Gh(b.GetAttr("includeresourcecolumns")) && LA.Gh(c.Wu("includeresourcecolumns")) == false) {
                b.SetAttr("includeresourcecolumns", c.Wu("includeresourcecolumns"));
            }

            if (LA.Gh(b.GetAttr("generateschemaoptions")) && LA.Gh(c.Wu("generateschemaoptions")) == false) {
                b.SetAttr("generateschemaoptions", c.Wu("generateschemaoptions"));
            }

            if (LA.Gh(b.GetAttr("ignorecontenttype")) && LA.Gh(c.Wu("IgnoreContentType")) == false) {
                b.SetAttr("ignorecontenttype", c.Wu("IgnoreContentType"));
            }

            if (LA.Gh(b.GetAttr("flattenrowlimit")) && LA.Gh(c.Wu("flattenrowlimit")) == false) {
                b.SetAttr("flattenrowlimit", c.Wu("flattenrowlimit"));
            }

            if (LA.Gh(b.GetAttr("selfclosingtagsasempty")) && LA.Gh(c.Wu("selfclosingtagsasempty")) == false) {
                b.SetAttr("selfclosingtagsasempty", c.Wu("selfclosingtagsasempty"));
            }

            if (LA.Gh(b.GetAttr("accept")) && LA.Gh(c.Wu("Accept")) == false) {
                b.SetAttr("accept", c.Wu("Accept"));
            }

            if (LA.Gh(b.GetAttr("acceptcontenttype")) && LA.Gh(c.Wu("AcceptContentType")) == false) {
                b.SetAttr("acceptcontenttype", c.Wu("AcceptContentType"));
            }

            if (LA.Gh(b.GetAttr("encodepostdata")) && LA.Gh(c.Wu("encodepostdata")) == false) {
                b.SetAttr("encodepostdata", c.Wu("encodepostdata"));
            }



            // FollowRedirects becomes a code by LA.NL matches: False or Never give "0", True or
            // Always give "1", and SameScheme gives "2". Any other value, such as "Sometimes",
            // sets nothing, so followredirects stays as it was on b.
            if (LA.Gh(b.GetAttr("followredirects")) && LA.Gh(c.Wu("FollowRedirects")) == false) {
                String s = c.Wu("FollowRedirects");
                if (LA.NL(s, "False") || LA.NL(s, "Never")) {
                    b.SetAttr("followredirects", "0");
                } else if (LA.NL(s, "True") || LA.NL(s, "Always")) {
                    b.SetAttr("followredirects", "1");
                } else if (LA.NL(s, "SameScheme")) {
                    b.SetAttr("followredirects", "2");
                }
            }

        }
    }
}
