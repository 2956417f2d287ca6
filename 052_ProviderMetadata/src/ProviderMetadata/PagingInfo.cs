/*
 * Drives paging for an HTTP data request by choosing one of five modes from the request's own
 * values. The modes are none, offset, page number, token, and next-page URL. The constructor picks
 * the mode and resolves where each paging value lives: query, body, URI template or response
 * header. AddResponseMappings tells the request where to find the next-page marker and the
 * has-more flag in each response. Each page then runs ReadNextValue, which loads "rows@next" from
 * the context, and ApplyNextRequest, which writes the offset, page, token or URL into the request.
 * UpdateNextOffset and HasNextPage then decide whether another "rows@next" is produced.
 */
using System;
using System.Linq;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
namespace ProviderMetadata {
    internal sealed class PagingInfo {
        /// <summary>
        /// The value held in mode; ModeNone means the request carried no paging settings, and every
        /// paging method then does nothing.
        /// </summary>
        private const int ModeNone = 0;
        private const int ModeOffset = 1;
        private const int ModeToken = 2;
        private const int ModePageNumber = 3;
        private const int ModeUrl = 4;

        /// <summary>
        /// Where a paging value lives, as classified by GetLocation from the path or parameter
        /// name.
        /// </summary>
        private const int LocationQuery = 0;
        private const int LocationBody = 1;
        private const int LocationTemplate = 2;
        private const int LocationHeader = 3;

        /// <summary>
        /// The request parameter for the offset, page number or token. In URL mode it starts null
        /// and is later reused to cache the base URL.
        /// </summary>
        private string paramName;
        /// <summary>
        /// Where the next token or next-page URL is read from in each response; set only in token
        /// and URL modes.
        /// </summary>
        private string outputPath;
        private string pageSizeParam;
        /// <summary>
        /// The token or URL read from "rows@next" for the page being requested.
        /// </summary>
        private string nextValue;
        private string hasMorePath;
        /// <summary>
        /// The offset in offset mode, or the page number in page-number mode, for the page being
        /// requested.
        /// </summary>
        private int currentOffset;
        private int startValue;
        /// <summary>
        /// Rows counted on the current page by UpdateNextOffset, used to detect a full page.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Both limit and initialOffset are clamped so negative inputs become 0, and 0 means no
        /// limit or no skip.
        /// </summary>
        private int initialOffset;
        private int limit;
        private int paramLocation;
        private int pageSizeLocation;
        private int hasMoreLocation;

        public int GetPagingMode() {
            return mode;
        }

        /// <summary>
        /// When a has-more path is configured, a false flag clears "rows@next" and ends paging. A
        /// header path is read from the request key equal to the path itself; any other location is
        /// read from "hasmorepages", the name the mappings assign. A missing value counts as true,
        /// and a ConnectorException while reading is ignored. Otherwise, URL mode continues only
        /// when the URL comes from a header, offset and page-number modes always continue, and
        /// token and none modes return false.
        /// </summary>
        public bool HasNextPage(HttpRequest request) {
            if (!StringUtil.IsNullOrEmpty(hasMorePath)) {
                try {
                    if (hasMoreLocation == LocationHeader) {
                        if (!StringUtil.ToBoolean(request.GetValue(hasMorePath), true)) {
                            request.SetValue("rows@next", (string)null);
                            return false;
                        }
                    } else {
                        if (!StringUtil.ToBoolean(request.GetValue("hasmorepages"), true)) {
                            request.SetValue("rows@next", (string)null);
                            return false;
                        }
                    }
                } catch (ConnectorException) {
                }
            }
            if (mode == ModeUrl) {
                return paramLocation == LocationHeader;
            }
            return mode == ModeOffset || mode == ModePageNumber;
        }

        private int mode = 0;

        /// <summary>
        /// Initialize must run first, because ResolveLocations classifies the paramName, outputPath
        /// and pageSizeParam values that Initialize sets.
        /// </summary>
        public PagingInfo(HttpRequest request, int maxRows, int skip) {
            Initialize(request, maxRows, skip);
            this.ResolveLocations();
        }

        private void Initialize(HttpRequest request, int maxRows, int skip) {
            limit = maxRows > 0 ? maxRows : 0;
            initialOffset = skip > 0 ? skip : 0;
            if (!StringUtil.IsNullOrEmpty(request.GetValue("hasmorepath"))) {
                hasMorePath = request.GetValue("hasmorepath");
                hasMoreLocation = GetLocation(hasMorePath);
            }
            // The mode is chosen by precedence: pageurlpath, then pageoffsetparam, then
            // pagenumberparam, then pagetokenpath. Only the first non-empty one takes effect.
            if (!StringUtil.IsNullOrEmpty(request.GetValue("pageurlpath"))) {
                mode = ModeUrl;
                outputPath = request.GetValue("pageurlpath");
                if (!StringUtil.IsNullOrEmpty(request.GetValue("pagesize")) && !StringUtil.IsNullOrEmpty(request.GetValue("pagesizeparam"))) {
                    pageSize = StringUtil.ToInt(request.GetValue("pagesize"), 0);
                    pageSizeParam = request.GetValue("pagesizeparam");
                }
            } else if (!StringUtil.IsNullOrEmpty(request.GetValue("pageoffsetparam"))) {
                mode = ModeOffset;
                // The parameter is "name;start". For example, "offset;10" gives paramName "offset"
                // and startValue 10. A bare "offset" gives startValue 0, and an unparsable start
                // gives 1.
                string[] offsetParts = StringUtil.Split(request.GetValue("pageoffsetparam"), ";");
                paramName = offsetParts[0];
                startValue = offsetParts.Length > 1 ? StringUtil.ToInt(offsetParts[1], 1) : 0;
                pageSizeParam = request.GetValue("pagesizeparam");
                pageSize = StringUtil.ToInt(request.GetValue("pagesize"), 0);
                // The page size is capped at the row limit only when a page-size parameter is
                // sent. For example, pagesize 100 with maxRows 25 sends 25.
                if (limit > 0 && pageSize > limit && !StringUtil.IsNullOrEmpty(pageSizeParam)) {
                    pageSize = limit;
                }
                if (pageSize == 0) {
                    throw new ConnectorException("PagingInfo", "pagesize must be set to an integer greater than 0 representing the page size if pageoffsetparam is set.");
                }
                if (paramName.Length < 1) {
                    throw new ConnectorException("PagingInfo", "pageoffsetparam must be the name of the api query parameter for specifying the offset.");
                }
            } else if (!StringUtil.IsNullOrEmpty(request.GetValue("pagenumberparam"))) {
                mode = ModePageNumber;
                string[] numberParts = StringUtil.Split(request.GetValue("pagenumberparam"), ";");
                paramName = numberParts[0];
                // Page numbers default to starting at 1. For example, "page;0" starts at 0, and a
                // bare "page" starts at 1.
                startValue = numberParts.Length > 1 ? StringUtil.ToInt(numberParts[1], 1) : 1;
                pageSizeParam = request.GetValue("pagesizeparam");
                pageSize = StringUtil.ToInt(request.GetValue("pagesize"), 0);
                if (!StringUtil.IsNullOrEmpty(pageSizeParam) && pageSize == 0) {
                    throw new ConnectorException("PagingInfo", "pagesize must be set to the desired page size if pagesizeparam is set.");
                }
            } else if (!StringUtil.IsNullOrEmpty(request.GetValue("pagetokenpath"))) {
                // Token paging needs both the request parameter that carries the token and the
                // response path it is read from.
                if (StringUtil.IsNullOrEmpty(request.GetValue("pagetokenparam"))) {
                    throw new ConnectorException("PagingInfo", "pagetokenpath must be accompanied by pagetokenparam which specifies the query parameter name of the paging token input.");
                }
                mode = ModeToken;
                paramName = request.GetValue("pagetokenparam");
                outputPath = request.GetValue("pagetokenpath");
                if (paramName.Length < 1) {
                    throw new ConnectorException("PagingInfo", "pagetokenparam must contain the query parameter name of the page token input.");
                }
                if (outputPath.Length < 1) {
                    throw new ConnectorException("PagingInfo", "pagetokenpath must contain the xpath of the paging token output.");
                }
            } else if (!StringUtil.IsNullOrEmpty(request.GetValue("pagetokenparam")) && StringUtil.IsNullOrEmpty(request.GetValue("pagetokenpath"))) {
                throw new ConnectorException("PagingInfo", "pagetokenparam must be accompanied by pagetokenpath which specifies the xpath of the paging token output.");
            }
        }

        /// <summary>
        /// Classifies a path by its prefix. "/x" and "$.x" are body, "header:X" is header, and
        /// "{x}" is template. Anything else, such as "offset", is query.
        /// </summary>
        private int GetLocation(string path) {
            if (path.StartsWith("/") || path.StartsWith("$.")) {
                return LocationBody;
            }
            if (path.StartsWith("header:")) {
                return LocationHeader;
            }
            if (path.StartsWith("{")) {
                return LocationTemplate;
            }
            return LocationQuery;
        }

        private void ResolveLocations() {
            if (mode == ModeNone) {
                return;
            }
            // In URL mode paramName is still null here, so the location comes from outputPath. For
            // example, "header:Link" gives LocationHeader and "/next" gives LocationBody.
            if (!StringUtil.IsNullOrEmpty(paramName)) {
                this.paramLocation = GetLocation(paramName);
            } else if (!StringUtil.IsNullOrEmpty(outputPath)) {
                this.paramLocation = GetLocation(outputPath);
            }
            if (!StringUtil.IsNullOrEmpty(pageSizeParam)) {
                pageSizeLocation = GetLocation(pageSizeParam);
            }
        }

        /// <summary>
        /// Maps the next-page value to "rows@next" and the has-more flag to "hasmorepages". With
        /// row mapping, a "/" path uses an element map and any other path uses a row-column alias.
        /// Without row mapping, element maps are used throughout.
        /// </summary>
        private void AddOutputMappings(HttpRequest request, bool useRowMapping) {
            if (useRowMapping) {
                if (outputPath.StartsWith("/")) {
                    request.SetValue("elementmappath#", outputPath);
                    request.SetValue("elementmapname#", "rows@next");
                } else {
                    request.SetValue("rowcolumnmapname#", "rows@next");
                    request.SetValue("rowcolumnmapalias#", outputPath);
                }
                if (!StringUtil.IsNullOrEmpty(hasMorePath)) {
                    if (hasMoreLocation == LocationHeader) {
                        // Substring from index 7 drops the seven-character "header:" prefix, so
                        // "header:X-More" pushes the header "X-More".
                        request.SetValue("pushresponseheader#", PathUtil.Substring(hasMorePath, 7));
                    } else if (hasMoreLocation == LocationBody) {
                        request.SetValue("elementmappath#", hasMorePath);
                        request.SetValue("elementmapname#", "hasmorepages");
                    } else {
                        request.SetValue("rowcolumnmapname#", "hasmorepages");
                        request.SetValue("rowcolumnmapalias#", hasMorePath);
                    }
                }
            } else {
                request.SetValue("elementmappath#", outputPath);
                request.SetValue("elementmapname#", "rows@next");
                if (!StringUtil.IsNullOrEmpty(hasMorePath)) {
                    if (hasMoreLocation == LocationHeader) {
                        request.SetValue("pushresponseheader#", PathUtil.Substring(hasMorePath, 7));
                    } else {
                        request.SetValue("elementmappath#", hasMorePath);
                        request.SetValue("elementmapname#", "hasmorepages");
                    }
                }
            }
        }

        /// <summary>
        /// Used by the modes whose next value is computed locally, so only the has-more flag needs
        /// a response mapping. It does nothing when no has-more path is set.
        /// </summary>
        private void AddHasMoreMappings(HttpRequest request, bool useRowMapping) {
            if (StringUtil.IsNullOrEmpty(hasMorePath)) {
                return;
            }
            if (hasMoreLocation == LocationHeader) {
                request.SetValue("pushresponseheader#", PathUtil.Substring(hasMorePath, 7));
            } else if (hasMoreLocation == LocationBody) {
                request.SetValue("elementmappath#", hasMorePath);
                request.SetValue("elementmapname#", "hasmorepages");
            } else if (useRowMapping) {
                request.SetValue("rowcolumnmapname#", "hasmorepages");
                request.SetValue("rowcolumnmapalias#", hasMorePath);
            } else {
                request.SetValue("elementmappath#", hasMorePath);
                request.SetValue("elementmapname#", "hasmorepages");
            }
        }

        /// <summary>
        /// Offset and page-number modes compute their next value from row counts, so they map only
        /// the has-more flag. Token mode maps the token itself. URL mode maps a body path, or
        /// pushes the header named after the "header:" prefix is dropped.
        /// </summary>
        public void AddResponseMappings(HttpRequest request, bool useRowMapping) {
            switch (mode) {
            case ModeToken:
                if (StringUtil.IsNullOrEmpty(outputPath)) {
                    throw new ConnectorException("PagingInfo", "The path to the paging token has not been set. This is set via pagetokenout for the rows@next attribute.");
                }
                AddOutputMappings(request, useRowMapping);
                break;
            case ModeOffset:
                AddHasMoreMappings(request, useRowMapping);
                break;
            case ModePageNumber:
                AddHasMoreMappings(request, useRowMapping);
                break;
            case ModeUrl:
                if (StringUtil.IsNullOrEmpty(outputPath)) {
                    throw new ConnectorException("PagingInfo", "The path to the next page url has not been set. This is set via pageurlpath for the rows@next attribute.");
                }
                if (this.paramLocation == LocationBody) {
                    AddOutputMappings(request, useRowMapping);
                } else {
                    request.SetValue("pushresponseheader#", PathUtil.Substring(outputPath, 7));
                    AddHasMoreMappings(request, useRowMapping);
                }
                break;
            }
        }

        /// <summary>
        /// Picks the next URL from a Link-style header. The header is split on commas, and the
        /// first entry containing rel="next" or rel='next' is cut just before that marker. If no
        /// entry has the marker, the last entry is used. For example, &lt;/items?page=2&gt;;
        /// rel="next" gives &lt;/items?page=2&gt;.
        /// </summary>
        private string ExtractNextUrl(string linkHeader) {
            if (StringUtil.IsNullOrEmpty(linkHeader)) {
                return "";
            }
            string[] links = StringUtil.SplitList(linkHeader, true, ',');
            linkHeader = "";
            foreach (string link in links) {
                if (StringUtil.Contains(link, "; rel=\"next\"", false)) {
                    linkHeader = PathUtil.Substring(link, 0, link.IndexOf("; rel=\"next\""));
                    break;
                }
                if (StringUtil.Contains(link, "; rel='next'", false)) {
                    linkHeader = PathUtil.Substring(link, 0, link.IndexOf("; rel='next'"));
                    break;
                }
                linkHeader = link;
            }
            if (StringUtil.IsNullOrEmpty(linkHeader)) {
                return "";
            }
            string url = "";
            // An absolute http or https URL is tried first, then a path starting with "/". The
            // trailing character class excludes ">", so for </items?page=2> the path pattern
            // yields /items?page=2.
            string[] patterns = new string[] {
                "((https?)://[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])",
                "(/[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])"
            };
            foreach (string pattern in patterns) {
                Regex regex = new Regex(pattern);
                // Within one pattern the last match wins, and the next pattern is tried only when
                // this one finds nothing.
                foreach (Match match in regex.Matches(linkHeader)) {
                    url = match.ToString();
                }
                if (!StringUtil.IsNullOrEmpty(url)) {
                    return url;
                }
            }
            return url;
        }

        /// <summary>
        /// Called once per row, since each call counts one row. Token mode throws, and URL mode
        /// throws unless the URL comes from a header.
        /// </summary>
        public void UpdateNextOffset(HttpRequest request) {
            switch (mode) {
            case ModeToken:
                throw new ConnectorException("HttpadoPager", "SetOutputOffset is not used  with TOKEN type ");
            case ModeOffset:
                rowCount++;
                // In offset mode the next offset is set when a full page has been seen, unless the
                // page size equals the rows still allowed by the limit. For example, with pageSize
                // 50, no limit and currentOffset 100, the 50th row sets "rows@next" to "150". With
                // limit 150 and initialOffset 0, the 50 remaining rows equal pageSize, so no next
                // page is set.
                if (rowCount >= pageSize && (limit == 0 || limit > 0 && pageSize != limit - currentOffset - initialOffset)) {
                    request.SetValue("rows@next", StringUtil.FormatInt(currentOffset + pageSize));
                }
                break;
            case ModePageNumber:
                // With a page size, the next page number is set after a full page. Without one,
                // the first row on a page sets it, as long as "rows@next" is still empty.
                if (pageSize > 0) {
                    rowCount++;
                    if (rowCount >= pageSize) {
                        request.SetValue("rows@next", StringUtil.FormatInt(currentOffset + 1));
                    }
                } else if (StringUtil.IsNullOrEmpty(request.GetValue("rows@next"))) {
                    request.SetValue("rows@next", StringUtil.FormatInt(currentOffset + 1));
                }
                break;
            case ModeUrl:
                if (this.paramLocation != LocationHeader) {
                    throw new ConnectorException("HttpadoPager", "SetOutputOffset is not used  with URL type passed via body");
                }
                // The header text is read from the request key named by outputPath, and
                // "rows@next" is set only when a URL is found in it.
                string nextUrl = ExtractNextUrl(request.GetValue(outputPath));
                if (!StringUtil.IsNullOrEmpty(nextUrl)) {
                    request.SetValue("rows@next", nextUrl);
                }
                break;
            }
        }

        /// <summary>
        /// Runs before each request. An empty "rows@next" means the first page, which falls back to
        /// the starting values below.
        /// </summary>
        public void ReadNextValue(ActionContext context) {
            switch (mode) {
            case ModeToken:
                nextValue = context.GetInput("rows@next");
                break;
            case ModeOffset:
                // With no input the offset is initialOffset. A zero result is replaced by
                // startValue, so "offset;1" without a skip starts at 1, while a skip of 20 starts
                // at 20.
                currentOffset = StringUtil.ToInt(context.GetInput("rows@next"), initialOffset);
                if (currentOffset == 0 && startValue > 0) {
                    currentOffset = startValue;
                }
                rowCount = 0;
                break;
            case ModePageNumber:
                currentOffset = StringUtil.ToInt(context.GetInput("rows@next"), startValue);
                rowCount = 0;
                break;
            case ModeUrl:
                nextValue = context.GetInput("rows@next");
                break;
            }
        }

        /// <summary>
        /// Query values become a "paramname#"/"paramvalue#" pair and are skipped when the name is
        /// empty. Body values go to MetadataMerger. Header and template locations throw
        /// ConnectorException.
        /// </summary>
        private void SetParameter(HttpRequest request, string name, string value, int location, int kind) {
            switch (location) {
            case LocationQuery:
                if (!StringUtil.IsNullOrEmpty(name)) {
                    request.SetValue("paramname#", name);
                    request.SetValue("paramvalue#", value);
                }
                break;
            case LocationBody:
                MetadataMerger.MergeParameter(request, name, value, kind);
                break;
            default:
                throw new ConnectorException("httpadopager", "Paging location of " + location + " not supported.");
            }
        }

        /// <summary>
        /// The four lists are read in parallel by index. Query entries are written at once, while
        /// body entries are collected and merged in a single MergeParameters call after the loop.
        /// </summary>
        private void SetParameters(HttpRequest request, IndexedList<string> names, IndexedList<string> values, IndexedList<int> locations, IndexedList<int> kinds) {
            int index = -1;
            bool hasBodyParameters = false;
            IndexedList<string> bodyNames = new IndexedList<string>();
            IndexedList<string> bodyValues = new IndexedList<string>();
            IndexedList<int> bodyKinds = new IndexedList<int>();
            foreach (int location in locations) {
                index++;
                switch (location) {
                case LocationQuery:
                    if (!StringUtil.IsNullOrEmpty(names.Get(index))) {
                        request.SetValue("paramname#", names.Get(index));
                        request.SetValue("paramvalue#", values.Get(index));
                    }
                    break;
                case LocationBody:
                    hasBodyParameters = true;
                    bodyNames.Add(names.Get(index));
                    bodyValues.Add(values.Get(index));
                    bodyKinds.Add(kinds.Get(index));
                    break;
                default:
                    throw new ConnectorException("httpadopager", "Paging location of " + location + " not supported.");
                }
            }
            if (hasBodyParameters) {
                MetadataMerger.MergeParameters(request, bodyNames, bodyValues, bodyKinds);
            }
        }

        public void ApplyNextRequest(HttpRequest request) {
            IndexedList<string> names, values;
            IndexedList<int> locations, kinds;
            switch (mode) {
            case ModeNone:
                break;
            case ModeToken:
                if (!StringUtil.IsNullOrEmpty(nextValue)) {
                    SetParameter(request, paramName, nextValue, this.paramLocation, ParameterLocations<LocationKind>.Token);
                }
                break;
            case ModeOffset:
                // With a page-size parameter, the offset and the page size are sent together. For
                // example, offset 150 and page size 50 on "offset" and "limit" query parameters
                // add offset=150 and limit=50.
                if (!StringUtil.IsNullOrEmpty(pageSizeParam)) {
                    names = new IndexedList<string>();
                    names.Add(paramName);
                    values = new IndexedList<string>();
                    values.Add(StringUtil.FormatInt(currentOffset));
                    locations = new IndexedList<int>();
                    locations.Add(this.paramLocation);
                    kinds = new IndexedList<int>();
                    kinds.Add(ParameterLocations<LocationKind>.Value);
                    names.Add(pageSizeParam);
                    values.Add(StringUtil.FormatInt(pageSize));
                    locations.Add(pageSizeLocation);
                    kinds.Add(ParameterLocations<LocationKind>.Value);
                    SetParameters(request, names, values, locations, kinds);
                } else {
                    SetParameter(request, paramName, StringUtil.FormatInt(currentOffset), this.paramLocation, ParameterLocations<LocationKind>.Value);
                }
                break;
            case ModePageNumber:
                if (!StringUtil.IsNullOrEmpty(pageSizeParam)) {
                    names = new IndexedList<string>();
                    names.Add(paramName);
                    values = new IndexedList<string>();
                    values.Add(StringUtil.FormatInt(currentOffset));
                    locations = new IndexedList<int>();
                    locations.Add(this.paramLocation);
                    kinds = new IndexedList<int>();
                    kinds.Add(ParameterLocations<LocationKind>.Value);
                    names.Add(pageSizeParam);
                    values.Add(StringUtil.FormatInt(pageSize));
                    locations.Add(pageSizeLocation);
                    kinds.Add(ParameterLocations<LocationKind>.Value);
                    SetParameters(request, names, values, locations, kinds);
                } else {
                    SetParameter(request, paramName, StringUtil.FormatInt(currentOffset), this.paramLocation, ParameterLocations<LocationKind>.Value);
                }
                break;
            case ModeUrl:
                if (nextValue != null) {
                    // The base URL is resolved once and cached in paramName. It comes from baseuri
                    // if set, otherwise from the base of the current uri. On later pages uri
                    // already holds the previous next URL.
                    if (paramName == null) {
                        if (!StringUtil.IsNullOrEmpty(request.GetValue("baseuri"))) {
                            paramName = request.GetValue("baseuri");
                        } else {
                            string uri = request.GetValue("uri");
                            paramName = StringUtil.GetBaseUrl(uri, true);
                        }
                    }
                    if (!(nextValue.StartsWith(paramName) || StringUtil.StartsWith(nextValue, "", true) || StringUtil.StartsWith(nextValue, "", true))) {
                        try {
                            // A next URL that does not already start with the base is joined to
                            // it. Any failure is rethrown as a ConnectorException naming both
                            // parts.
                            nextValue = StringUtil.CombineUrl(paramName, nextValue);
                        } catch (Exception) {
                            throw new ConnectorException("httpadopager", "failed to combine the base URL of " + paramName + " with the next page URL " + nextValue);
                        }
                    }
                    request.SetValue("uri", nextValue);
                    // After switching to the next URL, the page size is sent again only when its
                    // location is neither query nor template.
                    if (!(StringUtil.IsNullOrEmpty(pageSizeParam) || pageSizeLocation == LocationQuery || pageSizeLocation == LocationTemplate)) {
                        SetParameter(request, pageSizeParam, StringUtil.FormatInt(pageSize), pageSizeLocation, ParameterLocations<LocationKind>.Value);
                    }
                } else if (pageSize > 0 && !StringUtil.IsNullOrEmpty(pageSizeParam)) {
                    SetParameter(request, pageSizeParam, StringUtil.FormatInt(pageSize), pageSizeLocation, ParameterLocations<LocationKind>.Value);
                }
                break;
            }
        }

        /// <summary>
        /// Page size sent to the API and used to detect a full page; 0 means none was given.
        /// </summary>
        private static int pageSize = 0;
    }
}
