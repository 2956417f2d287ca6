/*
 * Search operation on FNH. After L and the shared defaults, it reads the "_query" set and the two
 * pseudo-function names that FunctionTranslator checks, sets j to false and calls R.
 */
using System;

using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class SearchOperation : FNH,
        cr
    {
        protected internal Fxq searchQuery = null;

        public void vs(Fia f)
        {
            L(f);
            GraphOperationBase.ApplyDefaults(f, n);
            FJv language = (FJv)f.jK("language.service");
            searchQuery = language.sw("_query");
            string filter;

            searchQuery.GetAttr("OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE");
            j = false;

            filter = searchQuery.GetAttr("ODataFilter");
            // OFFICE365_SELECT is read only when the filter contains no "startswith".
            if (!filter.Contains ("startswith"))
                searchQuery.GetAttr("OFFICE365_SELECT");

            R(f);
        }
    }
}
