/*
 * Fills an HTTP request with JSON and HTTP options taken from the connection settings held in the
 * action context. Nearly every option follows one rule: the request's own value wins, and a
 * setting is copied only when the request key is empty and the setting is not. A few steps differ:
 * the URI separator is overwritten on every call, jsonpath has a four-step fallback, DataModel and
 * JSONFormat are upper-cased and checked against fixed lists, and the result-code paths are also
 * written under a second key. CommonSettings is applied midway, after location, compatibility
 * mode, separator and uri are in place.
 */
using System;
using System.Data.SqlTypes;
namespace ProviderMetadata {
    internal class JsonConfigurator {
        /// <summary>
        /// The context must hold the settings under "connection", castable to ConnectionSettings
        /// and, for the location step, to ConnectionBase; a failed cast throws
        /// InvalidCastException. A setting that reads as null or empty never replaces a request
        /// value in the fill-if-empty steps below.
        /// </summary>
        public static void ApplyConnectionSettings(ActionContext context, HttpRequest request) {
            ConnectionSettings settings = (ConnectionSettings)context.GetObject("connection");
            // ConnectionHelper runs before every fill-if-empty check below. If it writes any of
            // those request keys, its value is kept, because each later step only fills keys that
            // are still empty.
            ConnectionHelper.ApplyConnectionProperties(request, settings);
            if (StringUtil.IsNullOrEmpty(request.GetValue("filelocation")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("Location"))) {
                // The test looks at the raw Location property, but the value written comes from
                // GetLocation on the same object cast to ConnectionBase.
                request.SetValue("filelocation", ((ConnectionBase)(object)settings).GetLocation());
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("backwardscompatibilitymode")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("BackwardsCompatibilityMode"))) {
                request.SetValue("backwardscompatibilitymode", settings.GetProperty("BackwardsCompatibilityMode"));
            }
            // Unlike the other keys, uriseparator is set on every call and replaces any value the
            // request already had; "," is the fallback passed to Coalesce when URISeparator gives
            // nothing.
            request.SetValue("uriseparator", StringUtil.Coalesce(settings.GetProperty("URISeparator"), ","));
            if (StringUtil.IsNullOrEmpty(request.GetValue("uri")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("URI"))) {
                request.SetValue("uri", settings.GetProperty("URI"));
            }
            // CommonSettings runs after uri has been filled from the URI setting, so it sees the
            // resolved uri rather than an empty one.
            CommonSettings.ApplySettings(context, request, settings);
            // jsonpath is resolved in this order: the request's jsonpath, then the request's
            // xpath, then the JSONPath setting, then the XPath setting. For example, a request
            // xpath of "$.items" with a JSONPath setting of "$.data" yields "$.items". If all four
            // are empty, jsonpath stays empty.
            if (StringUtil.IsNullOrEmpty(request.GetValue("jsonpath"))) {
                if (!StringUtil.IsNullOrEmpty(request.GetValue("xpath"))) {
                    request.SetValue("jsonpath", request.GetValue("xpath"));
                } else if (!StringUtil.IsNullOrEmpty(settings.GetProperty("JSONPath"))) {
                    request.SetValue("jsonpath", settings.GetProperty("JSONPath"));
                } else if (!StringUtil.IsNullOrEmpty(settings.GetProperty("XPath"))) {
                    request.SetValue("jsonpath", settings.GetProperty("XPath"));
                }
            }
            // From here most blocks copy one setting only when its request key is empty, so a
            // value the caller already set is kept unchanged.
            if (StringUtil.IsNullOrEmpty(request.GetValue("flattenarrays")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("FlattenArrays"))) {
                request.SetValue("flattenarrays", settings.GetProperty("FlattenArrays"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("flattenobjects")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("FlattenObjects"))) {
                request.SetValue("flattenobjects", settings.GetProperty("FlattenObjects"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("qualifycolumns")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("QualifyColumns"))) {
                request.SetValue("qualifycolumns", settings.GetProperty("QualifyColumns"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("dropprefixcount")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("DropPrefixCount"))) {
                request.SetValue("dropprefixcount", settings.GetProperty("DropPrefixCount"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("datamodel")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("DataModel"))) {
                // The value is upper-cased before validation, so "relational" passes and is stored
                // as "RELATIONAL". Any other value throws ConnectorException. This check runs only
                // when the request has no datamodel of its own, so a datamodel supplied on the
                // request is never validated here.
                string dataModel = settings.GetProperty("DataModel").ToUpper();
                if (!(dataModel.Equals("DOCUMENT") || dataModel.Equals("FLATTENEDDOCUMENTS") || dataModel.Equals("RELATIONAL"))) {
                    throw new ConnectorException("ProviderJSON", "Invalid DataModel Specified: " + dataModel);
                }
                request.SetValue("datamodel", dataModel);
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("jsonformat")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("JSONFormat"))) {
                // Same pattern as DataModel: "ldjson" becomes "LDJSON", and anything outside JSON,
                // JSONROWS and LDJSON throws. A jsonformat already on the request skips both the
                // check and the upper-casing.
                string jsonFormat = settings.GetProperty("JSONFormat").ToUpper();
                if (!(jsonFormat.Equals("JSON") || jsonFormat.Equals("JSONROWS") || jsonFormat.Equals("LDJSON"))) {
                    throw new ConnectorException("ProviderJSON", "Invalid JSONFormat Specified: " + jsonFormat);
                }
                request.SetValue("jsonformat", jsonFormat);
            }
            // Numeric options such as RowScanDepth and PageSize are copied as strings; nothing
            // here parses them or checks their range.
            if (StringUtil.IsNullOrEmpty(request.GetValue("rowscandepth")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("RowScanDepth"))) {
                request.SetValue("rowscandepth", settings.GetProperty("RowScanDepth"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("pagesize")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("PageSize"))) {
                request.SetValue("pagesize", settings.GetProperty("PageSize"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("metadatadiscoveryuri")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("MetadataDiscoveryURI"))) {
                request.SetValue("metadatadiscoveryuri", settings.GetProperty("MetadataDiscoveryURI"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("tableidentificationoptions")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("TableIdentificationOptions"))) {
                // Upper-cased like DataModel but not checked against any list, so any text is
                // accepted.
                request.SetValue("tableidentificationoptions", settings.GetProperty("TableIdentificationOptions").ToUpper());
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("pushkeycolumn")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("PushKeyColumn"))) {
                // Also upper-cased without validation, as are PrefixColumns below.
                request.SetValue("pushkeycolumn", settings.GetProperty("PushKeyColumn").ToUpper());
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("keycolumnname")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("KeyColumnName"))) {
                request.SetValue("keycolumnname", settings.GetProperty("KeyColumnName"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("columnprefixdelimiter")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("ColumnPrefixDelimiter"))) {
                request.SetValue("columnprefixdelimiter", settings.GetProperty("ColumnPrefixDelimiter"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("prefixcolumns")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("PrefixColumns"))) {
                request.SetValue("prefixcolumns", settings.GetProperty("PrefixColumns").ToUpper());
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("pathdelimiter")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("PathDelimiter"))) {
                request.SetValue("pathdelimiter", settings.GetProperty("PathDelimiter"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("pushrepeatelementname")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("PushRepeatElementName"))) {
                request.SetValue("pushrepeatelementname", settings.GetProperty("PushRepeatElementName"));
            }
            // The request key roottablename is filled from the setting named TableName, not from a
            // setting with a matching name.
            if (StringUtil.IsNullOrEmpty(request.GetValue("roottablename")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("TableName"))) {
                request.SetValue("roottablename", settings.GetProperty("TableName"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("enablepaging")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("enablepaging"))) {
                request.SetValue("enablepaging", settings.GetProperty("enablepaging"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("sorttablecolumns")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("sorttablecolumns"))) {
                request.SetValue("sorttablecolumns", settings.GetProperty("sorttablecolumns"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("sorttablecolumnsordinal")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("sorttablecolumnsordinal"))) {
                request.SetValue("sorttablecolumnsordinal", settings.GetProperty("sorttablecolumnsordinal"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("includeresourcecolumns")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("includeresourcecolumns"))) {
                request.SetValue("includeresourcecolumns", settings.GetProperty("includeresourcecolumns"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("encodepostdata")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("encodepostdata"))) {
                request.SetValue("encodepostdata", settings.GetProperty("encodepostdata"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("generateschemaoptions")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("generateschemaoptions"))) {
                request.SetValue("generateschemaoptions", settings.GetProperty("generateschemaoptions"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("typedetectionscheme")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("typedetectionscheme"))) {
                request.SetValue("typedetectionscheme", settings.GetProperty("typedetectionscheme"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("flattenrowlimit")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("flattenrowlimit"))) {
                request.SetValue("flattenrowlimit", settings.GetProperty("flattenrowlimit"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("pushrowsfornullrepeat")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("pushrowsfornullrepeat"))) {
                request.SetValue("pushrowsfornullrepeat", settings.GetProperty("pushrowsfornullrepeat"));
            }
            // The setting is read once and reused for both request keys, so resultcodexpath and
            // errorcodepath always receive the same value.
            string resultCodePath = settings.GetProperty("resultcodexpath");
            if (StringUtil.IsNullOrEmpty(request.GetValue("resultcodexpath")) && !StringUtil.IsNullOrEmpty(resultCodePath)) {
                request.SetValue("resultcodexpath", resultCodePath);
                // Besides resultcodexpath, the same path is recorded under errorcodepath via
                // AddValue. This happens only on the call that first fills resultcodexpath.
                request.AddValue("errorcodepath", resultCodePath);
            }
            string resultSuccessCode = settings.GetProperty("resultsuccesscode");
            // Mirrors the result-code step: resultsuccesscode and successcodepath are filled
            // together, and only when resultsuccesscode is still empty on the request.
            if (StringUtil.IsNullOrEmpty(request.GetValue("resultsuccesscode")) && !StringUtil.IsNullOrEmpty(resultSuccessCode)) {
                request.SetValue("resultsuccesscode", resultSuccessCode);
                request.AddValue("successcodepath", resultSuccessCode);
            }
            string errorMessagePath = settings.GetProperty("");
            if (StringUtil.IsNullOrEmpty(request.GetValue("")) && !StringUtil.IsNullOrEmpty(errorMessagePath)) {
                request.SetValue("errormsgxpath", errorMessagePath);
                request.AddValue("errormessagepath", errorMessagePath);
            }
            // Accept and AcceptContentType are separate request keys, and each is filled
            // independently.
            if (StringUtil.IsNullOrEmpty(request.GetValue("accept")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("Accept"))) {
                request.SetValue("accept", settings.GetProperty("Accept"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("acceptcontenttype")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("AcceptContentType"))) {
                request.SetValue("acceptcontenttype", settings.GetProperty("AcceptContentType"));
            }
            if (StringUtil.IsNullOrEmpty(request.GetValue("ignorecontenttype")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("ignorecontenttype"))) {
                request.SetValue("ignorecontenttype", settings.GetProperty("IgnoreContentType"));
            }
            // FollowRedirects is copied as text; no boolean parsing happens here.
            if (StringUtil.IsNullOrEmpty(request.GetValue("followredirects")) && !StringUtil.IsNullOrEmpty(settings.GetProperty("FollowRedirects"))) {
                request.SetValue("followredirects", settings.GetProperty("FollowRedirects"));
            }
        }
        public JsonConfigurator() {
        }
    }
}
