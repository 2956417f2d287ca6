/*
 * Merges connection properties into an options collection used for file reads and writes. PCI.P
 * first hands the options and connection to SoS.V and Iou.A, then works through a fixed list of
 * keys. Most keys copy the connection's value with cY only when ShP.wL holds for the option's
 * current value (read with jE) and fails for the connection's value. TrimSpaces, ignoretypes,
 * MaxCellLength and culture test only the connection side. hdr, IncludeResourceColumns,
 * ResourceColumnName and InsertMode are computed rather than copied. After the copies, a warning
 * may be logged for include patterns, and the culture step can end the method early.
 */
using System;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.VisualBasic.Devices;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Xml.Xsl;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Management;
using System.Globalization;
using System.ServiceModel.Channels;
using EvdeFen;


namespace rvp220H {
    internal class PCI {
        
        /// <summary>
        /// P changes options in place and returns nothing. The connection is cast to Stu for the
        /// location and culture steps, so it must be a Stu when those branches run.
        /// </summary>
        public static void P(CWh context, Sgu connection, IlW options) {
            SoS.V(options, connection);
            Iou.A(context, options, connection);
            // The option is tested under "__IncludeSubdirectories" but the value is stored under
            // "IncludeSubdirectories". "__TypeDetectionScheme" further down works the same way
            // with "TypeDetectionScheme".
            if (ShP.wL(options.jE("__IncludeSubdirectories")) && !ShP.wL(connection.wL("__IncludeSubdirectories"))) {
                options.cY("IncludeSubdirectories", connection.wL("__IncludeSubdirectories"));
            }
            // The stored value comes from ((Stu)connection).AW(), not from the "Location" property
            // that gates the branch.
            if (ShP.wL(options.jE("location")) && !ShP.wL(connection.wL("Location"))) {
                options.cY("location", ((Stu)connection).AW());
            }
            if (ShP.wL(options.jE("SchemaIniLocation")) && !ShP.wL(connection.wL("SchemaIniLocation"))) {
                options.cY("SchemaIniLocation", connection.wL("SchemaIniLocation"));
            }
            // ShP.Dg fills names and values from the ExtendedProperties string. The loop pairs
            // them by position, advancing valueIndex once per name, and writes each pair as its
            // own option key.
            if (ShP.wL(options.jE("extendedproperties")) && !ShP.wL(connection.wL("ExtendedProperties"))) {
                string extendedProperties = connection.wL("ExtendedProperties");
                ICl names = new ICl();
                ICl values = new ICl();
                ShP.Dg(extendedProperties, names, values);
                int valueIndex = 0;
                foreach (object name in names) {
                    options.cY((string)name, (string)values.q(valueIndex++));
                }
            }
            // hdr is recomputed whenever the option test holds, even when the connection has no
            // HDR value. It is set to ShP.hj of hasHeader && includeHeaders. includeHeaders is
            // false whenever ShP.yW matches TypeDetectionScheme against "ColumnCount", whatever
            // HDR says.
            if (ShP.wL(options.jE("hdr"))) {
                bool hasHeader = ShP.yO(connection.wL("HDR"), true);
                bool includeHeaders = ShP.yO(connection.wL("IncludeColumnHeaders"), true) && !ShP.yW(connection.wL("TypeDetectionScheme"), "ColumnCount");
                options.cY("hdr", ShP.hj(hasHeader && includeHeaders));
            }
            if (ShP.wL(options.jE("fmt")) && !ShP.wL(connection.wL("FMT"))) {
                string format = connection.wL("FMT");
                options.cY("fmt", format);
            }
            if (ShP.wL(options.jE("RowScanDepth")) && !ShP.wL(connection.wL("RowScanDepth"))) {
                options.cY("RowScanDepth", connection.wL("RowScanDepth"));
            }
            if (ShP.wL(options.jE("__TypeDetectionScheme")) && !ShP.wL(connection.wL("__TypeDetectionScheme"))) {
                options.cY("TypeDetectionScheme", connection.wL("__TypeDetectionScheme"));
            }
            if (ShP.wL(options.jE("PageSize")) && !ShP.wL(connection.wL("PageSize"))) {
                options.cY("PageSize", connection.wL("PageSize"));
            }
            if (ShP.wL(options.jE("EnablePaging")) && !ShP.wL(connection.wL("EnablePaging"))) {
                options.cY("EnablePaging", connection.wL("EnablePaging"));
            }
            if (ShP.wL(options.jE("partsize")) && !ShP.wL(connection.wL("partsize"))) {
                options.cY("partsize", connection.wL("partsize"));
            }
            if (ShP.wL(options.jE("skiptop")) && !ShP.wL(connection.wL("skiptop"))) {
                options.cY("skiptop", connection.wL("skiptop"));
            }
            // TrimSpaces is copied on the connection-side test alone, so the option's current
            // value is not consulted.
            if (!ShP.wL(connection.wL("TrimSpaces"))) {
                options.cY("TrimSpaces", connection.wL("TrimSpaces"));
            }
            if (ShP.wL(options.jE("includeemptyheaders")) && !ShP.wL(connection.wL("includeemptyheaders"))) {
                options.cY("includeemptyheaders", connection.wL("includeemptyheaders"));
            }
            if (ShP.wL(options.jE("skipheadercomments")) && !ShP.wL(connection.wL("skipheadercomments"))) {
                options.cY("skipheadercomments", connection.wL("skipheadercomments"));
            }
            if (ShP.wL(options.jE("charset")) && !ShP.wL(connection.wL("charset"))) {
                options.cY("charset", connection.wL("charset"));
            }
            if (ShP.wL(options.jE("userownumbers")) && !ShP.wL(connection.wL("userownumbers"))) {
                options.cY("userownumbers", connection.wL("userownumbers"));
            }
            if (ShP.wL(options.jE("excludefileextensions")) && !ShP.wL(connection.wL("excludefileextensions"))) {
                options.cY("excludefileextensions", connection.wL("excludefileextensions"));
            }
            if (ShP.wL(options.jE("sslmode")) && !ShP.wL(connection.wL("sslmode"))) {
                options.cY("sslmode", connection.wL("sslmode"));
            }
            if (ShP.wL(options.jE("skipschemaini")) && !ShP.wL(connection.wL("skipschemaini"))) {
                options.cY("skipschemaini", connection.wL("skipschemaini"));
            }
            if (ShP.wL(options.jE("typedetectionscheme")) && !ShP.wL(connection.wL("typedetectionscheme"))) {
                options.cY("typedetectionscheme", connection.wL("typedetectionscheme"));
            }
            if (ShP.wL(options.jE("AggregateFiles")) && !ShP.wL(connection.wL("AggregateFiles"))) {
                options.cY("AggregateFiles", connection.wL("AggregateFiles"));
            }
            // This is read after the AggregateFiles copy above, so a value copied from the
            // connection is seen here. It is passed to ShP.yO for IncludeResourceColumns. It also
            // picks ResourceColumnName: "URI" in aggregate mode, "_ResourceURI" otherwise.
            bool aggregateFiles = ShP.yO(options.jE("AggregateFiles"), false);
            if (ShP.wL(options.jE("IncludeResourceColumns"))) {
                bool includeResourceColumns = ShP.yO(connection.wL("IncludeResourceColumns"), aggregateFiles);
                options.cY("IncludeResourceColumns", ShP.hj(includeResourceColumns));
            }
            options.cY("ResourceColumnName", aggregateFiles ? "URI" : "_ResourceURI");
            if (ShP.wL(options.jE("MetadataDiscoveryURI")) && !ShP.wL(connection.wL("MetadataDiscoveryURI"))) {
                options.cY("MetadataDiscoveryURI", connection.wL("MetadataDiscoveryURI"));
            }
            if (ShP.wL(options.jE("QuoteCharacter")) && !ShP.wL(connection.wL("QuoteCharacter"))) {
                options.cY("QuoteCharacter", connection.wL("QuoteCharacter"));
            }
            if (ShP.wL(options.jE("QuoteEscapeCharacter")) && !ShP.wL(connection.wL("QuoteEscapeCharacter"))) {
                options.cY("QuoteEscapeCharacter", connection.wL("QuoteEscapeCharacter"));
            }
            if (ShP.wL(options.jE("RowDelimiter")) && !ShP.wL(connection.wL("RowDelimiter"))) {
                options.cY("RowDelimiter", connection.wL("RowDelimiter"));
            }
            if (ShP.wL(options.jE("PushEmptyValuesAsNull")) && !ShP.wL(connection.wL("PushEmptyValuesAsNull"))) {
                options.cY("PushEmptyValuesAsNull", connection.wL("PushEmptyValuesAsNull"));
            }
            if (ShP.wL(options.jE("PushNullTextAsNull")) && !ShP.wL(connection.wL("PushNullTextAsNull"))) {
                options.cY("PushNullTextAsNull", connection.wL("PushNullTextAsNull"));
            }
            if (ShP.wL(options.jE("NullValues")) && !ShP.wL(connection.wL("NullValues"))) {
                options.cY("NullValues", connection.wL("NullValues"));
            }
            if (ShP.wL(options.jE("IgnoreBlankRows")) && !ShP.wL(connection.wL("IgnoreBlankRows"))) {
                options.cY("IgnoreBlankRows", connection.wL("IgnoreBlankRows"));
            }
            if (ShP.wL(options.jE("IgnoreIncompleteRows")) && !ShP.wL(connection.wL("IgnoreIncompleteRows"))) {
                options.cY("IgnoreIncompleteRows", connection.wL("IgnoreIncompleteRows"));
            }
            if (ShP.wL(options.jE("SimpleUploadLimit")) && !ShP.wL(connection.wL("SimpleUploadLimit"))) {
                options.cY("SimpleUploadLimit", connection.wL("SimpleUploadLimit"));
            }
            // When ShP.wL fails for the connection's UseTempFile, that value decides alone: ShP.yO
            // with true gives "FilePerBatch", and false gives "SingleFile". In that case the
            // connection's InsertMode is ignored. Only otherwise is InsertMode used, passed to
            // ShP.yP with "FilePerBatch".
            if (ShP.wL(options.jE("InsertMode"))) {
                if (!ShP.wL(connection.wL("UseTempFile"))) {
                    bool useTempFile = ShP.yO(connection.wL("UseTempFile"), true);
                    if (useTempFile) {
                        options.cY("InsertMode", "FilePerBatch");
                    }
                    else {
                        options.cY("InsertMode", "SingleFile");
                    }
                }
                else {
                    options.cY("InsertMode", ShP.yP(connection.wL("InsertMode"), "FilePerBatch"));
                }
            }
            if (ShP.wL(options.jE("PathSeparator")) && !ShP.wL(connection.wL("PathSeparator"))) {
                options.cY("PathSeparator", connection.wL("PathSeparator"));
            }
            if (ShP.wL(options.jE("ColumnCount")) && !ShP.wL(connection.wL("ColumnCount"))) {
                options.cY("ColumnCount", connection.wL("ColumnCount"));
            }
            if (ShP.wL(options.jE("UseSimpleColumnNames")) && !ShP.wL(connection.wL("UseSimpleColumnNames"))) {
                options.cY("UseSimpleColumnNames", connection.wL("UseSimpleColumnNames"));
            }
            if (ShP.wL(options.jE("MaxThreads")) && !ShP.wL(connection.wL("MaxThreads"))) {
                options.cY("MaxThreads", connection.wL("MaxThreads"));
            }
            // Patterns come from ShP.Di on ",". The first pattern that lacks either a "." or a "*"
            // triggers a single warning through hN().LO, and the loop stops there. For example,
            // "data.csv" warns because it has no "*", while "*.csv" does not. Nothing is checked
            // when hN() returns null.
            string includeFiles = connection.wL("includeFiles");
            if ((!ShP.wL(includeFiles) && connection.hN() != null)) {
                string[] patterns = ShP.Di(includeFiles, true, ",");
                int patternIndex = 0;
                while ((patternIndex < patterns.Length)) {
                    string pattern = patterns[patternIndex];
                    if ((!(pattern.Contains(".") && pattern.Contains("*")))) {
                        connection.hN().LO(1, "", "[Connection: {0}]\t{1}", new string[] {
                                options.jE("ConnectionId"),
                                "The IncludeFile property supports glob patterns. For example, if you want to specify the .csv file, you need to set the property as \'*.csv\' to avoid errors in future versions."});
                        break;
                    }
                    patternIndex++;
                }
            }
            // ignoretypes and MaxCellLength, like TrimSpaces, skip the option-side test.
            if (!ShP.wL(connection.wL("ignoretypes"))) {
                options.cY("ignoretypes", connection.wL("ignoretypes"));
            }
            if (!ShP.wL(connection.wL("MaxCellLength"))) {
                options.cY("MaxCellLength", connection.wL("MaxCellLength"));
            }
            if (ShP.wL(options.jE("BatchNamingConvention")) && !ShP.wL(connection.wL("BatchNamingConvention"))) {
                options.cY("BatchNamingConvention", connection.wL("BatchNamingConvention"));
            }
            if (ShP.wL(options.jE("CreateBatchFolder")) && !ShP.wL(connection.wL("CreateBatchFolder"))) {
                options.cY("CreateBatchFolder", connection.wL("CreateBatchFolder"));
            }
            // When ShP.wL fails for the connection's culture, that culture is copied and the
            // method returns. The URI lookup and the current-culture default below therefore run
            // only when the test holds.
            if (!ShP.wL(connection.wL("culture"))) {
                options.cY("culture", connection.wL("culture"));
                return;
            }
            string uri;
            // The URI comes from the options when their test fails. Otherwise it comes from the
            // connection's URI, or from DataSource when ShP.wL holds for that URI.
            if (ShP.wL(options.jE("URI"))) {
                uri = ShP.wL(connection.wL("URI")) ? connection.wL("DataSource") : connection.wL("URI");
            }
            else {
                uri = options.jE("URI");
            }
            // When Iou.K(uri) is false, the current culture's name (for example "en-US") is stored
            // as the culture option. The same name is passed through eSr.sK to NP on the
            // connection's eSr. When Iou.K is true, nothing is set.
            bool isRemote = Iou.K(uri);
            if (!isRemote) {
                string cultureName = System.Globalization.CultureInfo.CurrentCulture.Name;
                options.cY("culture", cultureName);
                eSr culture = ((Stu)connection).hG();
                culture.NP(eSr.sK(cultureName));
            }
        }
    }
}
