/*
 * Holds one query string with two lists of string arrays, for parameter names and values.
 */
using System;
using System.Collections.Generic;

namespace SelneVio {
    public class BatchItem
    {

        public String QueryString = null;
        public List<string[]> ParamNameList = new List<string[]>();
        public List<string[]> ParamValueList = new List<string[]>();

    }

}
