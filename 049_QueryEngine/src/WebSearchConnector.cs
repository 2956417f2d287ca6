namespace QueryEngine
{
    using System;

    internal class WebSearchConnector : GoogleServiceClient, ICommand
    {
        /// <summary>
        /// Reader for the current response; set in Execute and read by ReadField, so ReadField
        /// depends on Execute having loaded it.
        /// </summary>
        private TextRequestChannel resultReader;

        public void Execute(RequestContext2 context)
        {
            if (StringUtil.a())
            {
                StringUtil.mZ(context, null);
            }
            this.settings = context;
            HttpRequest request = new HttpRequest(context.Nm());
            string referer = context.Qz("referer");
            if ((referer != null) && !referer.Equals(""))
            {
                request.Iv(referer);
            }
            string search = context.Qz("search");
            string resultSize = StringUtil.Qs(context.Qz("results"), "LARGE");
            if (StringUtil.yv(search))
            {
                throw new TimeParseException("Search parameter must be specified");
            }
            // results must be large or small; it is sent lower-cased as rsz.
            if (!StringUtil.Qn(resultSize, "large") && !StringUtil.Qn(resultSize, "small"))
            {
                throw new TimeParseException("Results should be set to one of these values: small or large");
            }
            TextBuilder urlBuilder = new TextBuilder();
            urlBuilder.NV("http://ajax.googleapis.com/ajax/services/search/web?");
            urlBuilder.NV("v=1.0&q=" + StringUtil.yf(search));
            urlBuilder.NV("&rsz=" + resultSize.ToLower());
            string start = context.Qz("start");
            if (!StringUtil.yv(start))
            {
                urlBuilder.NV("&start=" + StringUtil.yf(start));
            }
            string safeSearch = StringUtil.Qs(context.Qz("safesearch"), "ACTIVE");
            // The accepted values are "active", "moderate" and "off", in any case.
            if (!StringUtil.Qn(safeSearch, "active") && !StringUtil.Qn(safeSearch, "moderate") && !StringUtil.Qn(safeSearch, "off"))
            {
                throw new TimeParseException("Safesearch should be set to one of these values: active, moderate or off");
            }
            // safesearch is sent lower-cased as safe.
            urlBuilder.NV("&safe=" + safeSearch.ToLower());
            string apiKey = context.Qz("apikey");
            if (!StringUtil.yv(context.Qz("apikey")))
            {
                urlBuilder.NV("&key=" + StringUtil.yf(apiKey));
            }
            request.BF(urlBuilder.ToString());
            string response = new ByteWriter().L(new HttpRequestHandler2(request), "GET");
            this.resultReader = new TextRequestChannel();
            this.resultReader.i(true);
            this.resultReader.h("CacheContent=true");
            this.resultReader.SendText(response);
            // A missing cursor field comes back as "" from ReadField, not as an exception.
            string estimatedResultCount = this.ReadField("/json/responseData/cursor/", "estimatedResultCount");
            string currentPageIndex = this.ReadField("/json/responseData/cursor/", "currentPageIndex");
            string moreResultsUrl = this.ReadField("/json/responseData/cursor/", "moreResultsUrl");
            string resultsPath = "/json/responseData/results";
            int num = 0;
            // If the results path cannot be reached, num stays 0 and the loop below does nothing.
            try
            {
                this.resultReader.f(resultsPath);
                num = this.resultReader.R();
            }
            catch (Exception)
            {
            }
            for (int i = 0; i < num; i++)
            {
                // Result paths are 1-based, e.g. the first result is
                // "/json/responseData/results/[1]/".
                string resultPath = resultsPath + "/[" + (i + 1) + "]/";
                // Results whose class is not GwebSearch, compared ignoring case, are skipped
                // without an HT call.
                if (this.ReadField(resultPath, "GsearchResultClass").ToLower().Equals("GwebSearch".ToLower()))
                {
                    string resultUrl = this.ReadField(resultPath, "url");
                    string title = this.ReadField(resultPath, "titleNoFormatting");
                    context.HA("unescapedurl", this.ReadField(resultPath, "unescapedUrl"));
                    context.HA("url", resultUrl);
                    context.HA("visibleurl", this.ReadField(resultPath, "visibleUrl"));
                    context.HA("cacheurl", this.ReadField(resultPath, "cacheUrl"));
                    context.HA("title", this.ReadField(resultPath, "title"));
                    context.HA("titlenoformatting", title);
                    context.HA("content", this.ReadField(resultPath, "content"));
                    context.HA("estimatedresultcount", estimatedResultCount);
                    context.HA("currentpageindex", currentPageIndex);
                    context.HA("moreresultsurl", moreResultsUrl);
                    // The result URL doubles as the rss:guid value.
                    context.HA("rss:guid", resultUrl);
                    // The label is numbered by position in the results array, so skipped results
                    // leave gaps, e.g. 1, 3.
                    context.HT("SearchWeb result " + (i + 1), title);
                }
            }
        }

        /// <summary>
        /// Returns "" whenever the lookup throws, so callers never get a missing-field exception.
        /// </summary>
        private string ReadField(string path, string columnName)
        {
            string str = "";
            try
            {
                this.resultReader.f(path + columnName);
                str = this.resultReader.J();
                // Values of two characters or fewer skip this step and go to decoding unchanged.
                if (str.Length > 2)
                {
                    str = StringUtil2.C(str, 1, str.Length - 1);
                }
                str = this.DecodeUnicodeEscapes(str);
            }
            catch (Exception)
            {
            }
            return str;
        }

        /// <summary>
        /// Scans left to right, replacing each valid six-character escape with one char and copying
        /// everything else.
        /// </summary>
        private string DecodeUnicodeEscapes(string s)
        {
            TextBuilder builder = new TextBuilder();
            int index = 0;
            while (index < s.Length)
            {
                // Decoding needs six characters starting at '\' or '%'; a short or bad sequence
                // copies that character and moves on one character.
                if ((((s[index] == '%') || (s[index] == '\\')) && (index < (s.Length - 2))) && ((s[index + 1] == 'u') && (index < (s.Length - 5))))
                {
                    int digit1 = this.HexDigitValue(s[index + 2]);
                    int digit2 = this.HexDigitValue(s[index + 3]);
                    int digit3 = this.HexDigitValue(s[index + 4]);
                    int digit4 = this.HexDigitValue(s[index + 5]);
                    if ((((digit1 >= 0) && (digit2 >= 0)) && (digit3 >= 0)) && (digit4 >= 0))
                    {
                        builder.NV((char) (((digit1 << 12) | (digit2 << 8)) | (digit3 << 4) | digit4));
                        // Skips past the whole escape so its digits are not copied.
                        index += 6;
                        continue;
                    }
                }
                builder.NV(s[index]);
                index++;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns 0 to 15 for a hex digit in either case and -1 for anything else, which the
        /// caller treats as no escape.
        /// </summary>
        private int HexDigitValue(char c)
        {
            if ((c >= '0') && (c <= '9'))
            {
                return (c - '0');
            }
            if ((c >= 'a') && (c <= 'f'))
            {
                return ((c - 'a') + 10);
            }
            if ((c >= 'A') && (c <= 'F'))
            {
                return ((c - 'A') + 10);
            }
            return -1;
        }

        public string GetDescription()
        {
            string str = "";
            return str;
        }

        public WebSearchConnector()
        {
        }
    }
}
