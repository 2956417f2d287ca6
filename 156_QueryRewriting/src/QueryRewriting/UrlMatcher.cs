using System;
using System.Text.RegularExpressions;

namespace QueryRewriting {
    /// <summary>
    /// Compares a submitted URL with an expected one: base parts must be equal, while parameters
    /// are compared as a set so their order does not matter.
    /// </summary>
    internal class UrlMatcher {
        private bool skipNormalization = defaultSkipNormalization;
        private bool normalizeParameters = true;
        private string[] ignoredParameterNames = null;

        /// <summary>Specifies request parameters that are not important in the current test.
        /// Otherwise all request parameters found in the expected URL must
        /// have a counterpart in the submitted URL.  This is necessary since
        /// the order of parameters in the URL is are indeterministic.
        /// <para>
        /// Note that this does NOT affect the base URL of the request.
        /// The base URL must always match (including hostname and path!)
        /// </para>
        /// </summary>
        public UrlMatcher WithIgnoredParameters(string[] namesOfParametersToExcludeFromMatching)
        {
            this.ignoredParameterNames = namesOfParametersToExcludeFromMatching;
            return this;
        }

        /// <summary>Returns true if actual matches expected. Writes the details of any difference to the given log.</summary>
        public bool AssertUrlMatches(
            string expected,
            string actual,
            TextBuilder connectionLog)
        {
            // Only the actual URL has its lowercase percent escapes raised, so "%2f" becomes "%2F"
            // and matches escapes in the expected text written in uppercase.
            string urserror = "%[0-9a-f]{2}";

            actual = Regex.Replace(actual, urserror, s => s.Value.ToUpperInvariant());

            bool match = true;

            // The raw inputs are kept for the final log, before any normalization or splitting.
            string expectedURLBase = expected;
            string actualURLBase = actual;

            // With parameter normalization off, whole URLs are normalized before splitting instead
            // of per pair.
            if (!this.skipNormalization && !this.normalizeParameters) {
                expected = StringUtil2.vC(expected);
                actual = StringUtil2.vC(actual);
            }

            ResultList<string> formalq = new ResultList<string>();
            expected = SplitUrl(expected, formalq);

            ResultList<string> submittedq = new ResultList<string>();
            actual = SplitUrl(actual, submittedq);

            if (!expected.Equals(actual)) {
                match = false;
                connectionLog
                    .Md("Base URLs are different.\r\n");
            }

            // Counts are compared separately because the lookup below only checks that each
            // expected pair is present, so surplus submitted pairs would pass it.
            if (formalq.ra() != submittedq.ra()) {
                match = false;
                connectionLog
                    .Md("Submitted ")
                    .Md((object)submittedq.ra())
                    .Md(" URL parameters but expected ")
                    .Md((object)formalq.ra())
                    .Md("\r\n");
            }

            using (RowEnumerator<string> formalEnumerator = formalq.c()) {
                while (formalEnumerator.MoveNext()) {
                    string formalpair = formalEnumerator.Current;
                    if (!submittedq.Contains(formalpair)) {
                        match = false;
                        connectionLog
                            .Md("Parameter ")
                            .Md(formalpair)
                            .Md(" not found in submitted URL. Possible matches:\r\n");
                        // For a missing pair, submitted pairs with the same name are listed to
                        // show value differences.
                        string formalName = GetParameterName(formalpair);
                        bool foundMatchingName = false;

                        using (RowEnumerator<string> submittedEnumerator = submittedq.c()) {
                            while (submittedEnumerator.MoveNext()) {
                                string submittedpair = submittedEnumerator.Current;
                                if (formalName.Equals(GetParameterName(submittedpair))) {
                                    foundMatchingName = true;
                                    connectionLog
                                        .Md("  ")
                                        .Md(submittedpair)
                                        .Md("\r\n");
                                }
                            }
                        }

                        if (!foundMatchingName) {
                            connectionLog
                                .Md("  (none found)\r\n");
                        }
                    }
                }
            }

            // Any difference ends with both raw URLs, as passed in, in the log.
            if (!match) {
                connectionLog
                    .Md("\nExpected: ")
                    .Md(expectedURLBase)
                    .Md("\nbut was: ")
                    .Md(actualURLBase)
                    .Md("\n");
            }

            return match;
        }

        /// <summary>
        /// The pair is tested against each ignored name in turn and the first hit stops the search;
        /// with no list set, nothing is ignored.
        /// </summary>
        private bool IsIgnoredParameter(string pair) {
            bool ret;
            if (this.ignoredParameterNames == null) {
                ret = false;
            } else {
                ret = false;
                foreach (string name in this.ignoredParameterNames) {
                   if (StringUtil2.UU(pair, name, true)) {
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>Puts strings of form "name=value" into sortedpairs. Returns the part of url that was before the "?"</summary>
        private string SplitUrl(string url, ResultList<string> sortedpairs) {
            int indexOfQ = url.IndexOf('?');
            if (indexOfQ != -1) {
                string paramsString = StringHelper.N(url, indexOfQ + 1);
                url = StringHelper.Y(url, 0, indexOfQ);
                string[] paramsArray = StringUtil2.kX(paramsString, '&');

                foreach (string pair in paramsArray) {
                    if (StringUtil2.CZ(pair)) {
                        // ignore empty params like the one before "&" in this: "abc=def&&ghi=jkl"
                        continue;
                    }

                    if (this.IsIgnoredParameter(pair)) {
                        // ignore params that should not affect this test
                        continue;
                    }

                    string newpair = pair;
                    // Without normalization, "%20" and "+" are made the same since both encode a
                    // space.
                    if (skipNormalization) {
                        newpair = StringUtil2.Ui(newpair, "%20", "+");
                    } else if (normalizeParameters) {
                        newpair = StringUtil2.vC(pair);
                    }

                    sortedpairs.Add(newpair);
                }
            }

            // The base URL is normalized here only when parameter normalization is on, matching
            // the whole-URL branch of the caller.
            if (!skipNormalization) {
                if (normalizeParameters) {
                    url = StringUtil2.vC(url);
                }
            }

            return url;
        }

        /// <summary>Returns part of string before first '=', or entire string if no '=' found.</summary>
        private string GetParameterName(string pair) {
            int indexOfEqual = pair.IndexOf('=');
            string result;
            if (indexOfEqual == -1) {
                result = pair;
            } else {
                result = StringHelper.Y(pair, 0, indexOfEqual);
            }

            return result;
        }

        public static bool defaultSkipNormalization = false;
    }
}
