/*
 * Compares an expected URL with a submitted one and writes a readable account of every difference
 * to a report builder. Each URL is split into its base part and a list of query parameters,
 * leaving out empty and ignored parameters. The bases must be equal, the parameter counts must
 * agree, and every expected parameter must appear among the submitted ones. When an expected
 * parameter is missing, submitted parameters with the same name are listed as possible matches.
 */
using System;

namespace DataProvider
{
    internal class UrlMatcher
    {
        /// <summary>
        /// Keeps the array itself and returns this so calls can be chained. Null means no parameter
        /// is ignored.
        /// </summary>
        public UrlMatcher SetIgnoredParameters(String[] parameters) {
            this.ignoredParameters = parameters;
            return this;
        }

        /// <summary>
        /// Returns true only when all checks pass. Failures do not stop the checks, so every
        /// problem is appended to report.
        /// </summary>
        public bool CompareUrls(System.String expected, System.String submitted, SqlBuilder report)
        {
            bool matches = true;
            string originalExpected = expected;
            string originalSubmitted = submitted;
            // When decodeParameters is false, each whole URL goes through vE before splitting.
            // Otherwise SplitParameters runs vE on each part after splitting.
            if (!decodeParameters)
            {
                expected = StringUtil.vE(expected);
                submitted = StringUtil.vE(submitted);
            }
            RecordList2<string> expectedParameters = new RecordList2<string>();
            expected = SplitParameters(expected, expectedParameters);
            RecordList2<string> submittedParameters = new RecordList2<string>();
            submitted = SplitParameters(submitted, submittedParameters);
            if (!expected.Equals(submitted))
            {
                matches = false;
                report.NM("Base URLs are different.\r\n");
            }
            // An extra submitted parameter shows up only through this count, because the loop
            // below checks expected parameters only.
            if (expectedParameters.Length() != submittedParameters.Length())
            {
                matches = false;
                report.NM("Submitted ").NM(submittedParameters.Length()).NM(" URL parameters but expected ").NM(expectedParameters.Length()).NM("\r\n");
            }
            using (ItemEnumerator<string> expectedItems = expectedParameters.CreateEnumerator())
            {
                while (expectedItems.MoveNext())
                {
                    string parameter = expectedItems.Current;
                    if (!submittedParameters.Contains(parameter))
                    {
                        matches = false;
                        report.NM("Parameter ").NM(parameter).NM(" not found in submitted URL. Possible matches:\r\n");
                        string name = GetParameterName(parameter);
                        bool found = false;
                        using (ItemEnumerator<string> submittedItems = submittedParameters.CreateEnumerator())
                        {
                            while (submittedItems.MoveNext())
                            {
                                string candidate = submittedItems.Current;
                                // Candidates are matched by name alone, so "id=7" is listed for a
                                // missing "id=5".
                                if (name.Equals(GetParameterName(candidate))) { found = true; report.NM("  ").NM(candidate).NM("\r\n"); }
                            }
                        }
                        if (!found)
                            report.NM("  (none found)\r\n");
                    }
                }
            }
            // The unchanged inputs are appended so the reader sees the URLs as given.
            if(!matches)
                report.NM("Submitted: ").NM(originalSubmitted).NM("\r\n")
                    .NM("Expected: ").NM(originalExpected);
            return matches;
        }

        /// <summary>
        /// Tests the parameter against each ignored entry with tU and stops at the first hit.
        /// </summary>
        private bool IsIgnored(System.String parameter)
        {
            if (ignoredParameters == null)
                return false;
            foreach (string ignored in ignoredParameters)
            { if (StringUtil.tU(parameter, ignored, true)) return true; }
            return false;
        }

        /// <summary>
        /// Fills parameters with the query parts after the first '?' and returns the base before
        /// it. A URL without '?' adds no parameters.
        /// </summary>
        private System.String SplitParameters(System.String url, RecordList2<string> parameters)
        {
            int queryStart = url.IndexOf('?');
            if (queryStart != -1)
            {
                string query = StringSlicer.j(url, queryStart + 1);
                url = StringSlicer.g(url, 0, queryStart);
                string[] parts = StringUtil.Ui(query, '&');
                foreach (string part in parts)
                {
                    if (StringUtil.vO(part))
                        continue;
                    if (IsIgnored(part))
                        continue;
                    string value = part;
                    if (decodeParameters) value = StringUtil.vE(part);
                    parameters.Add(value);
                }
            }
            if (decodeParameters) url = StringUtil.vE(url);
            return url;
        }

        /// <summary>
        /// Returns the text before the first '=', for example "id=5" gives "id", and a part with no
        /// '=' is its own name.
        /// </summary>
        private string GetParameterName(string parameter)
        {
            int separator = parameter.IndexOf('=');
            string name;
            if (separator == -1)
                name = parameter;
            else name = StringSlicer.g(parameter, 0, separator);
            return name;
        }
        private bool decodeParameters = true;
        private String[] ignoredParameters = null;
    }
}
