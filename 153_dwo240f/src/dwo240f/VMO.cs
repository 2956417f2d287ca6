/*
 * VMO.y fills an item with connection settings before the item is used. It first runs IO.a and
 * VVI.x on the item. Most settings then follow one guard: the connection value is copied only when
 * LA.Gh holds for the item's attribute and fails for the connection value, so an item attribute
 * that fails LA.Gh is left as it is. A few settings are copied whenever the connection has a
 * value, while hdr, IncludeResourceColumns and InsertMode are computed. It ends with an
 * includeFiles warning and the choice of a culture.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    class VMO
    {
        /// <summary>
        /// connection is cast to fk in several places, so a kE that is not an fk makes those casts
        /// throw InvalidCastException. The order of steps matters: AggregateFiles must be on the
        /// item before aggregateFiles is read.
        /// </summary>
        public static void y(RSBContext context, kE connection, RSBItem item)
        {
            // These two calls run first, so the guards below test any attributes they have already
            // set on the item.
            IO.a(item, connection);
            VVI.x(context, item, (fk)connection);

            // The prefixed __IncludeSubdirectories item attribute is tested, but the value is
            // stored under IncludeSubdirectories, without the prefix.
            if (LA.Gh(item.GetAttr("__IncludeSubdirectories")) && !LA.Gh(connection.Wu("__IncludeSubdirectories")))
            {
                item.SetAttr("IncludeSubdirectories", connection.Wu("__IncludeSubdirectories"));
            }

            // The guard tests the connection's Location value, but the value stored comes from
            // BR() on the connection.
            if (LA.Gh(item.GetAttr("location")) && !LA.Gh(connection.Wu("Location")))
            {
                item.SetAttr("location", ((fk)(object)connection).BR());
            }

            if (LA.Gh(item.GetAttr("SchemaIniLocation")) && !LA.Gh(connection.Wu("SchemaIniLocation")))
            {
                item.SetAttr("SchemaIniLocation", connection.Wu("SchemaIniLocation"));
            }

            // After LA.ov has been given the text and both lists, each entry of the key list
            // becomes an item attribute. The counter i pairs the nth key with the nth value.
            if (LA.Gh(item.GetAttr("extendedproperties")) && !LA.Gh(connection.Wu("ExtendedProperties")))
            {
                string extendedproperties = connection.Wu("ExtendedProperties");
                JAL extendedpropertiesKeys = new JAL();
                JAL extendedpropertiesValues = new JAL();
                LA.ov(extendedproperties, extendedpropertiesKeys, extendedpropertiesValues);
                int i = 0;

                foreach (object o in extendedpropertiesKeys)
                {
                    item.SetAttr((string)o, (string)extendedpropertiesValues.l(i++));
                }
            }

            // hdr has no connection guard. It is true only when LA.LS gives true for both HDR and
            // IncludeColumnHeaders, each with true as its fallback argument, and
            // TypeDetectionScheme does not match ColumnCount.
            if (LA.Gh(item.GetAttr("hdr")))
            {
                bool hasHeader = LA.LS(connection.Wu("HDR"), true);
                bool includeHeaders = LA.LS(connection.Wu("IncludeColumnHeaders"), true) && !LA.NL(connection.Wu("TypeDetectionScheme"), "ColumnCount");
                item.SetAttr("hdr", LA.Gi(hasHeader && includeHeaders));
            }

            if (LA.Gh(item.GetAttr("fmt")) && !LA.Gh(connection.Wu("FMT")))
            {
                string fmt = connection.Wu("FMT");
                item.SetAttr("fmt", fmt);
            }

            if (LA.Gh(item.GetAttr("RowScanDepth")) && !LA.Gh(connection.Wu("RowScanDepth")))
            {
                item.SetAttr("RowScanDepth", connection.Wu("RowScanDepth"));
            }

            // As with __IncludeSubdirectories, the prefixed value is written to
            // TypeDetectionScheme. The lower-case typedetectionscheme key further down has its own
            // guard, and the two keys differ only in case.
            if (LA.Gh(item.GetAttr("__TypeDetectionScheme")) && !LA.Gh(connection.Wu("__TypeDetectionScheme")))
            {
                item.SetAttr("TypeDetectionScheme", connection.Wu("__TypeDetectionScheme"));
            }

            if (LA.Gh(item.GetAttr("PageSize")) && !LA.Gh(connection.Wu("PageSize")))
            {
                item.SetAttr("PageSize", connection.Wu("PageSize"));
            }

            if (LA.Gh(item.GetAttr("EnablePaging")) && !LA.Gh(connection.Wu("EnablePaging")))
            {
                item.SetAttr("EnablePaging", connection.Wu("EnablePaging"));
            }

            if (LA.Gh(item.GetAttr("partsize")) && !LA.Gh(connection.Wu("partsize")))
            {
                item.SetAttr("partsize", connection.Wu("partsize"));
            }

            if (LA.Gh(item.GetAttr("skiptop")) && !LA.Gh(connection.Wu("skiptop")))
            {
                item.SetAttr("skiptop", connection.Wu("skiptop"));
            }

            // TrimSpaces is written whenever the connection value fails LA.Gh, without the item
            // being checked first. ignoretypes, MaxCellLength and culture below work the same way.
            if (!LA.Gh(connection.Wu("TrimSpaces")))
            {
                item.SetAttr("TrimSpaces", connection.Wu("TrimSpaces"));
            }

            if (LA.Gh(item.GetAttr("includeemptyheaders")) && !LA.Gh(connection.Wu("includeemptyheaders")))
            {
                item.SetAttr("includeemptyheaders", connection.Wu("includeemptyheaders"));
            }

            if (LA.Gh(item.GetAttr("skipheadercomments")) && !LA.Gh(connection.Wu("skipheadercomments")))
            {
                item.SetAttr("skipheadercomments", connection.Wu("skipheadercomments"));
            }

            if (LA.Gh(item.GetAttr("charset")) && !LA.Gh(connection.Wu("charset")))
            {
                item.SetAttr("charset", connection.Wu("charset"));
            }

            if (LA.Gh(item.GetAttr("userownumbers")) && !LA.Gh(connection.Wu("userownumbers")))
            {
                item.SetAttr("userownumbers", connection.Wu("userownumbers"));
            }

            if (LA.Gh(item.GetAttr("excludefileextensions")) && !LA.Gh(connection.Wu("excludefileextensions")))
            {
                item.SetAttr("excludefileextensions", connection.Wu("excludefileextensions"));
            }

            if (LA.Gh(item.GetAttr("sslmode")) && !LA.Gh(connection.Wu("sslmode")))
            {
                item.SetAttr("sslmode", connection.Wu("sslmode"));
            }

            if (LA.Gh(item.GetAttr("skipschemaini")) && !LA.Gh(connection.Wu("skipschemaini")))
            {
                item.SetAttr("skipschemaini", connection.Wu("skipschemaini"));
            }

            if (LA.Gh(item.GetAttr("typedetectionscheme")) && !LA.Gh(connection.Wu("typedetectionscheme")))
            {
                item.SetAttr("typedetectionscheme", connection.Wu("typedetectionscheme"));
            }

            // This copy must come before aggregateFiles is read on the next step. Otherwise the
            // connection's AggregateFiles value could not affect IncludeResourceColumns.
            if (LA.Gh(item.GetAttr("AggregateFiles")) && !LA.Gh(connection.Wu("AggregateFiles")))
            {
                item.SetAttr("AggregateFiles", connection.Wu("AggregateFiles"));
            }

            // aggregateFiles is read from the item after the copy, so it reflects either the
            // item's own value or the value copied from the connection.
            bool aggregateFiles = LA.LS(item.GetAttr("AggregateFiles"), false);

            if (LA.Gh(item.GetAttr("IncludeResourceColumns")))
            {
                // aggregateFiles is LA.LS's second argument here, so the aggregate setting takes
                // part when IncludeResourceColumns is not set on the connection.
                bool includeResourceColumns = LA.LS(connection.Wu("IncludeResourceColumns"), aggregateFiles);
                item.SetAttr("IncludeResourceColumns", LA.Gi(includeResourceColumns));
            }

            if (LA.Gh(item.GetAttr("MetadataDiscoveryURI")) && !LA.Gh(connection.Wu("MetadataDiscoveryURI")))
            {
                item.SetAttr("MetadataDiscoveryURI", connection.Wu("MetadataDiscoveryURI"));
            }

            if (LA.Gh(item.GetAttr("QuoteCharacter")) && !LA.Gh(connection.Wu("QuoteCharacter")))
            {
                item.SetAttr("QuoteCharacter", connection.Wu("QuoteCharacter"));
            }

            if (LA.Gh(item.GetAttr("QuoteEscapeCharacter")) && !LA.Gh(connection.Wu("QuoteEscapeCharacter")))
            {
                item.SetAttr("QuoteEscapeCharacter", connection.Wu("QuoteEscapeCharacter"));
            }

            if (LA.Gh(item.GetAttr("RowDelimiter")) && !LA.Gh(connection.Wu("RowDelimiter")))
            {
                item.SetAttr("RowDelimiter", connection.Wu("RowDelimiter"));
            }

            if (LA.Gh(item.GetAttr("PushEmptyValuesAsNull")) && !LA.Gh(connection.Wu("PushEmptyValuesAsNull")))
            {
                item.SetAttr("PushEmptyValuesAsNull", connection.Wu("PushEmptyValuesAsNull"));
            }

            if (LA.Gh(item.GetAttr("PushNullTextAsNull")) && !LA.Gh(connection.Wu("PushNullTextAsNull")))
            {
                item.SetAttr("PushNullTextAsNull", connection.Wu("PushNullTextAsNull"));
            }

            if (LA.Gh(item.GetAttr("NullValues")) && !LA.Gh(connection.Wu("NullValues")))
            {
                item.SetAttr("NullValues", connection.Wu("NullValues"));
            }

            if (LA.Gh(item.GetAttr("IgnoreBlankRows")) && !LA.Gh(connection.Wu("IgnoreBlankRows")))
            {
                item.SetAttr("IgnoreBlankRows", connection.Wu("IgnoreBlankRows"));
            }

            if (LA.Gh(item.GetAttr("IgnoreIncompleteRows")) && !LA.Gh(connection.Wu("IgnoreIncompleteRows")))
            {
                item.SetAttr("IgnoreIncompleteRows", connection.Wu("IgnoreIncompleteRows"));
            }

            if (LA.Gh(item.GetAttr("SimpleUploadLimit")) && !LA.Gh(connection.Wu("SimpleUploadLimit")))
            {
                item.SetAttr("SimpleUploadLimit", connection.Wu("SimpleUploadLimit"));
            }

            // When the UseTempFile value passes LA.Gh, the InsertMode setting is used, with
            // FilePerBatch as LA.LU's second argument. Otherwise UseTempFile alone decides, and
            // the InsertMode setting is ignored. For example, a UseTempFile value that LA.LS reads
            // as false gives SingleFile.
            if (LA.Gh(item.GetAttr("InsertMode")))
            {
                if (LA.Gh(connection.Wu("UseTempFile")))
                {
                    item.SetAttr("InsertMode", LA.LU(connection.Wu("InsertMode"), "FilePerBatch"));
                }
                else
                {
                    bool useTempFile = LA.LS(connection.Wu("UseTempFile"), true);

                    if (useTempFile)
                    {
                        item.SetAttr("InsertMode", "FilePerBatch");
                    }
                    else
                    {
                        item.SetAttr("InsertMode", "SingleFile");
                    }
                }
            }

            if (LA.Gh(item.GetAttr("PathSeparator")) && !LA.Gh(connection.Wu("PathSeparator")))
            {
                item.SetAttr("PathSeparator", connection.Wu("PathSeparator"));
            }

            if (LA.Gh(item.GetAttr("ColumnCount")) && !LA.Gh(connection.Wu("ColumnCount")))
            {
                item.SetAttr("ColumnCount", connection.Wu("ColumnCount"));
            }

            if (LA.Gh(item.GetAttr("UseSimpleColumnNames")) && !LA.Gh(connection.Wu("UseSimpleColumnNames")))
            {
                item.SetAttr("UseSimpleColumnNames", connection.Wu("UseSimpleColumnNames"));
            }

            if (LA.Gh(item.GetAttr("MaxThreads")) && !LA.Gh(connection.Wu("MaxThreads")))
            {
                item.SetAttr("MaxThreads", connection.Wu("MaxThreads"));
            }

            // includeFiles is only checked here and is not copied onto the item. The warning is
            // logged once at most, for the first entry that lacks a dot or an asterisk, and only
            // when WO() is not null. If LA.oj yields *.csv and data, data triggers the warning.
            string includeFiles = connection.Wu("includeFiles");

            if (!LA.Gh(includeFiles) && null != connection.WO())
            {
                string[] patterns = LA.oj(includeFiles, true, ",");

                for (int i = 0; i < patterns.Length; ++i)
                {
                    string s = patterns[i];

                    if (!(s.Contains(".") && s.Contains("*")))
                    {
                        connection.WO().L(1, qC.Ty, "The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as '*.csv' to avoid errors in future versions.");
                        break;
                    }
                }

            }

            if (!LA.Gh(connection.Wu("ignoretypes")))
            {
                item.SetAttr("ignoretypes", connection.Wu("ignoretypes"));
            }

            if (!LA.Gh(connection.Wu("MaxCellLength")))
            {
                item.SetAttr("MaxCellLength", connection.Wu("MaxCellLength"));
            }

            // VML.fT reads inputs with these same two names when it builds FilePerBatch file
            // names.
            if (LA.Gh(item.GetAttr("BatchNamingConvention")) && !LA.Gh(connection.Wu("BatchNamingConvention")))
            {
                item.SetAttr("BatchNamingConvention", connection.Wu("BatchNamingConvention"));
            }

            if (LA.Gh(item.GetAttr("CreateBatchFolder")) && !LA.Gh(connection.Wu("CreateBatchFolder")))
            {
                item.SetAttr("CreateBatchFolder", connection.Wu("CreateBatchFolder"));
            }

            if (!LA.Gh(connection.Wu("culture")))
            {
                item.SetAttr("culture", connection.Wu("culture"));
            }
            else
            {
                // This branch runs when the culture setting passes LA.Gh. The URI comes from the
                // item, or else from the connection's URI, with DataSource as the fallback when
                // URI passes LA.Gh.
                string URI;

                if (LA.Gh(item.GetAttr("URI")))
                {
                    URI = LA.Gh(connection.Wu("URI")) ? connection.Wu("DataSource") : connection.Wu("URI");
                }
                else
                {
                    URI = item.GetAttr("URI");
                }

                bool m = VVI.y(URI);

                // When VVI.y returns false for the URI, the name of the current culture is applied
                // both to the item and, through hk.Uz, to the connection's WN() object.
                if (!m)
                {
                    string culture = System.Globalization.CultureInfo.CurrentCulture.Name;
                    item.SetAttr("culture", culture);
                    hk format = ((fk)(object)connection).WN();
                    format.Ue(hk.Uz(culture));
                }
            }
        }
    }
}
