using System;
using System.Web;
using System.IO.Compression;


namespace eeo160j {
    internal class pTH {
        /// <summary>
        /// Initializes a new instance of the pTH class with the FUNCTION type.
        /// </summary>
        public pTH() : this(y) {
        }

        /// <summary>
        /// Initializes a new instance of the pTH class with the specified type.
        /// </summary>
        /// <param name="type">int indicating the type of aggregate object.</param>
        public pTH(int type) : this(type, "", "") {
        }

        /// <summary>
        /// Initializes a new instance of the pTH class with the specified parameters.
        /// </summary>
        /// <param name="type">int indicating the type of aggregate object.</param>
        /// <param name="attrName">String containing the name of the attribute for the output result.</param>
        /// <param name="agg">String containing the aggregation type.</param>
        public pTH(int type, string attrName, string agg) : this(type, attrName, agg, "", "") {
        }

        /// <summary>
        /// Initializes a new instance of the pTH class with the specified parameters.
        /// </summary>
        /// <param name="type">int indicating the type of aggregate object.</param>
        /// <param name="attrName">String containing the name of the attribute for the output result.</param>
        /// <param name="agg">String containing the aggregation type.</param>
        /// <param name="fieldName">String containing the field to be aggregated.</param>
        /// <param name="addlInfo">String containing extra info for the aggregation (ie, order by field or direction for the access type).</param>
        public pTH(int type, string attrName, string agg, string fieldName, string addlInfo) {
            this.i = type;
            this.x = attrName;
            this.V = agg;
            this.Q = fieldName;
            this.J = addlInfo;
            this.K = -1;
            this.k = "";
            this.G = "";
            this.R = new pSS<pTH>();
            this.r = "";
            this.W = "";
        }

        /// <summary>
        /// Constant representing a FUNCTION type of aggregate object.
        /// </summary>
        public static int y = 0;

        /// <summary>
        /// Constant representing a FIELD type of aggregate object.
        /// </summary>
        public static int O = 1;

        /// <summary>
        /// Type of the aggregate object.
        /// </summary>
        public int i;

        /// <summary>
        /// Attribute name for the output result.
        /// </summary>
        public string x;

        /// <summary>
        /// Aggregation type.
        /// </summary>
        public string V;
        
        /// <summary>
        /// Field to be aggregated.
        /// </summary>
        public string Q;

        /// <summary>
        /// Extra info for the aggregation (ie, order by field or direction for the access type).
        /// </summary>
        public string J;
 
        /// <summary>
        /// Maximum number of child results (max number returned for access type, max number of language terms used in a 'match' filter, etc.).
        /// </summary>
        public int K;

        /// <summary>
        /// Query filter, to be applied before any aggregation(s) are calculated.
        /// </summary>
        public string k;

        /// <summary>
        /// Ordering specification ( _count.desc for terms-type aggregations, _term.asc/desc for date/histogram-type aggregations, etc.).
        /// </summary>
        public string G;

        /// <summary>
        /// Child aggregations.
        /// </summary>
        public pSS<pTH> R;

        /// <summary>
        /// Path to aggregation results.
        /// </summary>
        public string r;

        /// <summary>
        /// Query element under which this aggregation occurs.
        /// </summary>
        public string W;

    }
}
