/*
 * Holds validation flags and string settings for a test file, filled by Parse from a
 * comma-separated option list plus the file's line-ending style, and rendered by ToString as a
 * comma-separated listing. Parse is the only place that sets the fields here; string settings it
 * does not set stay null, except TokenMask, which starts empty.
 */
namespace Archiving
{
    using System;

    internal class HttpTestOptions
    {
        public bool ValidateStatusCode;
        public bool ValidateResponseHeaders;
        public bool ValidateRequestHeaders;
        public bool ValidateResponseLines;
        public bool ValidateRequestLines;
        public bool ValidateUrl;
        public bool ValidateHttpMethod;
        public bool CaseSensitive;
        public bool IgnoreOrder;
        public bool ValidateRequestHeadersOrder;
        public bool EncodeRequest;
        public bool EncodeResponse;
        public bool ResetConnection;
        public bool Interrupted;
        public string SkipHeaders;
        public string SkipUrlParameters;
        public string SkipRequestElements;
        public string LineSeparator;
        public string HttpTestFile;
        public string TestFilePath;
        public string FileName;
        public string Comment;
        public string Notes;
        /// <summary>
        /// Null means not specified; Parse never sets these.
        /// </summary>
        public System.Nullable<bool> StrictMode = default(System.Nullable<bool>);
        public System.Nullable<bool> ErrorOnWarning = default(System.Nullable<bool>);
        public ByteBuilder ValidationState = new ByteBuilder();
        public string TokenMask = "";

        /// <summary>
        /// Detects the line separator from the test file first, then sets flags from options. Each
        /// item is tested against the keywords in the order written and the first match wins, so
        /// one item sets at most one setting and unknown items are ignored.
        /// </summary>
        public static HttpTestOptions Parse(string testFile, string testFilePath, string options)
        {
            string content = null;
            HttpTestOptions result = new HttpTestOptions();
            // Content is taken from StringUtil2.e with utf-8 only when ContentDetector's w returns
            // true; otherwise the separator stays "\r\n".
            bool isReadable = new ContentDetector(testFile).w();
            if (isReadable)
            {
                content = StringUtil2.e(testFile, "utf-8");
            }
            result.LineSeparator = "\r\n";
            if (isReadable)
            {
                // Example: "a\nb" switches to "\n", while "a\r\nb", text with no newline and mixed
                // text holding any "\r\n" all keep "\r\n".
                if (!content.Contains("\r\n"))
                {
                    if (content.Contains("\n"))
                    {
                        result.LineSeparator = "\n";
                    }
                }
            }
            result.HttpTestFile = testFile;
            result.TestFilePath = testFilePath;
            // Blank options give request and response line validation only; the file, path and
            // separator are already set by then.
            if (StringUtil2.IsBlank(options))
            {
                result.ValidateRequestLines = true;
                result.ValidateResponseLines = true;
                return result;
            }
            string[] parts = StringUtil2.WI(options, ",");
            string[] items = parts;
            int index = 0;
            while (index < items.Length)
            {
                string item = items[index];
                // Order matters where one keyword can match an item meant for a later one, for
                // instance "RequestHeaders" is tested before "ValidateRequestHeaders".
                if (StringUtil2.ContainsItem(item, "StatusCode"))
                {
                    result.ValidateStatusCode = true;
                }
                else if (StringUtil2.ContainsItem(item, "RequestHeaders"))
                {
                    result.ValidateRequestHeaders = true;
                }
                else if (StringUtil2.ContainsItem(item, "ResponseHeaders"))
                {
                    result.ValidateResponseHeaders = true;
                }
                else if (StringUtil2.ContainsItem(item, "RequestLines"))
                {
                    result.ValidateRequestLines = true;
                }
                else if (StringUtil2.ContainsItem(item, "ResponseLines"))
                {
                    result.ValidateResponseLines = true;
                }
                else if (StringUtil2.ContainsItem(item, "ValidateUrl"))
                {
                    result.ValidateUrl = true;
                }
                else if (StringUtil2.ContainsItem(item, "ValidateHttpMethod"))
                {
                    result.ValidateHttpMethod = true;
                }
                else if (StringUtil2.ContainsItem(item, "ValidateRequestHeaders"))
                {
                    result.ValidateRequestHeadersOrder = true;
                }
                else if (StringUtil2.ContainsItem(item, "IgnoreOrder"))
                {
                    result.IgnoreOrder = true;
                }
                else if (StringUtil2.ContainsItem(item, "CaseInsensitive"))
                {
                    result.CaseSensitive = true;
                }
                else if (StringUtil2.ContainsItem(item, "EncodeRequest"))
                {
                    result.EncodeRequest = true;
                }
                else if (StringUtil2.ContainsItem(item, "EncodeResponse"))
                {
                    result.EncodeResponse = true;
                }
                else if (StringUtil2.ContainsItem(item, "ResetConnection"))
                {
                    result.ResetConnection = true;
                }
                else if (StringUtil2.ContainsItem(item, "Interrupted"))
                {
                    result.Interrupted = true;
                }
                else if (StringUtil2.ContainsItem(item, "TokenMask="))
                {
                    result.TokenMask = StringHelper.e(item, 10);
                }
                else if (StringUtil2.da(item, "SkipURLParameters=", true))
                {
                    result.SkipUrlParameters = StringHelper.e(item, 18);
                }
                else if (StringUtil2.da(item, "SkipRequestElements=", true))
                {
                    result.SkipRequestElements = StringHelper.e(item, 20);
                }
                else if (StringUtil2.da(item, "SkipHeaders=", true))
                {
                    result.SkipHeaders = StringHelper.e(item, 12);
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Lists the set flags, then the non-blank string settings, in a fixed order, calling
        /// AppendSeparator before every entry except StatusCode; TestFilePath and the nullable
        /// flags are never listed.
        /// </summary>
        public override string ToString()
        {
            TextBuilder2 builder = new TextBuilder2();
            if (this.ValidateStatusCode)
            {
                builder.pF("StatusCode");
            }
            if (this.ValidateRequestHeaders)
            {
                this.AppendSeparator(builder);
                builder.pF("RequestHeaders");
            }
            if (this.ValidateResponseHeaders)
            {
                this.AppendSeparator(builder);
                builder.pF("ResponseHeaders");
            }
            if (this.ValidateRequestLines)
            {
                this.AppendSeparator(builder);
                builder.pF("RequestLines");
            }
            if (this.ValidateResponseLines)
            {
                this.AppendSeparator(builder);
                builder.pF("ResponseLines");
            }
            if (this.ValidateUrl)
            {
                this.AppendSeparator(builder);
                builder.pF("ValidateUrl");
            }
            if (this.ValidateHttpMethod)
            {
                this.AppendSeparator(builder);
                builder.pF("ValidateHttpMethod");
            }
            if (this.IgnoreOrder)
            {
                this.AppendSeparator(builder);
                builder.pF("IgnoreOrder");
            }
            if (this.ValidateRequestHeadersOrder)
            {
                this.AppendSeparator(builder);
                builder.pF("ValidateRequestHeaders");
            }
            if (this.CaseSensitive)
            {
                this.AppendSeparator(builder);
                builder.pF("CaseInsensitive");
            }
            if (this.EncodeRequest)
            {
                this.AppendSeparator(builder);
                builder.pF("EncodeRequest");
            }
            if (this.EncodeResponse)
            {
                this.AppendSeparator(builder);
                builder.pF("EncodeResponse");
            }
            if (this.ResetConnection)
            {
                this.AppendSeparator(builder);
                builder.pF("ResetConnection");
            }
            if (this.Interrupted)
            {
                this.AppendSeparator(builder);
                builder.pF("Interrupted");
            }
            if (!StringUtil2.IsBlank(this.LineSeparator))
            {
                this.AppendSeparator(builder);
                builder.pF("LineSeparator=").pF(this.LineSeparator);
            }
            if (!StringUtil2.IsBlank(this.HttpTestFile))
            {
                this.AppendSeparator(builder);
                builder.pF("HttpTestFile=").pF(this.HttpTestFile);
            }
            if (!StringUtil2.IsBlank(this.SkipHeaders))
            {
                this.AppendSeparator(builder);
                builder.pF("SkipHeaders=").pF(this.SkipHeaders);
            }
            if (!StringUtil2.IsBlank(this.TokenMask))
            {
                this.AppendSeparator(builder);
                builder.pF("TokenMask=").pF(this.TokenMask);
            }
            if (!StringUtil2.IsBlank(this.SkipUrlParameters))
            {
                this.AppendSeparator(builder);
                builder.pF("SkipURLParameters=").pF(this.SkipUrlParameters);
            }
            if (!StringUtil2.IsBlank(this.SkipRequestElements))
            {
                this.AppendSeparator(builder);
                builder.pF("SkipRequestElements=").pF(this.SkipRequestElements);
            }
            string text = builder.ToString();
            return text;
        }

        private void AppendSeparator(TextBuilder2 builder)
        {
            if (builder.al() > 0)
            {
                builder.pF(",");
            }
        }
    }
}
