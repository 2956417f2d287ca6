/*
 * Turns a query's WHERE tree into an LDAP search filter string, offered as the input named filter;
 * all other inputs are left to the base class. LJ calls BuildFilter, which walks the tree with the
 * recursive AppendFilter. Leaf values are escaped by FormatValue, and leaf columns are checked and
 * renamed through HasColumn and StripIndexSuffix. The top-level call wraps the result in an
 * objectClass term taken from the first column's metadata.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Web;
using System.Runtime.InteropServices;

namespace rjo150g {
    /// <summary>
    /// Builds the LDAP search filter for a query, for example (cn=group1).
    /// </summary>
	internal class XWl : Wn {
		public XWl() : base() {
		}

		/// <summary>
		/// Adds filter to the base input names, so callers can request it.
		/// </summary>
		public override XmT<string> Wk() {
            XmT<string> c = base.Wk();
            c.Add(XWl.filterInput);
	    	return c;
		}

		/// <summary>
		/// Gets the value of the specified input for a query.
		/// </summary>
		/// <param name="name">The name of the input.</param>
        /// <param name="query">The query the value is built for.</param>
        /// <returns>Returns the value of the specified input for the query</returns>
		public override string LJ(string name,lW query) {
		    // A null or empty result falls back to the base value. This happens for any name other
		    // than filter, and for a query without a WHERE object.
		    string value = BuildFilter(name,query);
            if (value == null || value.Length == 0) { value = base.LJ(name, query); }
			return value;
		}

        private string BuildFilter(string name,lW query) {
            XmT<Xaa> columns = query.P;
            Xra filter;
            string result;
            if (Xry.K(name, XWl.filterInput)) {
                filter = new Xra();
                // If query.y or its q() is null, nothing is appended, and the empty string sends
                // LJ to the base value. If only the tree x is null, the call with a null node
                // still writes a bare objectClass term.
                if (query.y != null && query.y.q() != null) {
                    if (query.y.q().x != null) {
                        AppendFilter(query.y.q().x, filter, query.aww, columns, 0);
                    } else {
                        AppendFilter(null, filter, null, columns, 0);
                    }
                }
                result = filter.ToString();
            } else {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// depth counts recursion levels, and only depth 0 adds the outer objectClass wrapper. A
        /// leaf whose column is missing from columns, or is BaseDN, appends nothing.
        /// </summary>
        private static void AppendFilter(im node, Xra filter, XmT<li> parameters, XmT<Xaa> columns, int depth) {
			if (node != null) {
                if (node is ir) {
                    ir group = (ir) node;
                    iv logical = group.s;
                    // A group of kind IB becomes (|...) and one of kind IJ becomes (&...). Any
                    // other kind writes its two children with no wrapper.
                    if (logical == iv.IB) { filter.pW("(|"); }
                    else if (logical == iv.IJ) { filter.pW("(&"); }
			        AppendFilter(group.g,filter,parameters,columns,depth + 1);
			        AppendFilter(group.c,filter,parameters,columns,depth + 1); 
                    if (logical == iv.IB || logical == iv.IJ) { filter.pW(")"); }
			    } else {
                    iF condition = (iF) node;
                    Xra clause = new Xra();
                    string operatorName = condition.C.ToString();
                    string column = condition.y.T.ToString();
                    string value = FormatValue(condition,parameters);
                    // Example: cn = 'group1' on a known cn column writes (cn=group1). At depth 0
                    // this becomes (&(objectClass=X)(cn=group1)), where X comes from the first
                    // column.
                    if (HasColumn(columns,column) && !Xry.K(column,"BaseDN")) {
                        column = StripIndexSuffix(column);
                        if (Xry.K(column,"dn")) { column = "distinguishedName"; }
                        else if (Xry.K(column,"id")) {
                            // For an id column only the text after the first | is kept, and it is
                            // matched against distinguishedName.
                            if (value.IndexOf('|') != -1) { value = Xry.a(value,value.IndexOf('|') + 1); }
                            column = "distinguishedName";
                        } else if (Xry.K(column,"rdn")) { throw XWe.y("LDAP Query Validation Error",
                        "Results cannot be limited based on the RDN. Only searching by complete DNs is supported.");}
                        clause.pW("(");
                        // = and LIKE both write column=value; LIKE gets its wildcard from
                        // FormatValue turning % into *, and it throws on distinguishedName. <>
                        // writes (!(column=value)). <, > and any other operator throw.
                        if (Xry.K(operatorName,"=")) { clause.pW(column);clause.pW("=");clause.pW(value); }
                        else if (Xry.K(operatorName,"<>")) { clause.pW("!(");clause.pW(column);clause.pW("=");clause.pW(value);clause.pW(")"); }
                        else if (Xry.K(operatorName,"<=")) { clause.pW(column);clause.pW("<=");clause.pW(value); }
                        else if (Xry.K(operatorName,">=")) { clause.pW(column);clause.pW(">=");clause.pW(value); }
                        else if (Xry.K(operatorName,"LIKE")) {
                            if (Xry.K(column,"distinguishedName")) { throw XWe.y(
                            "LDAP Query Validation","Wildcard searches cannot be performed on distinguished names. Search using the full DN and the equals operator."); }
                            clause.pW(column);clause.pW("=");clause.pW(value);
                        } else if (Xry.K(operatorName,"<") || Xry.K(operatorName,">")) { throw XWe.y(
                        "LDAP Query Validation","LDAP does not support search filters with < or >. Use <= and >= instead."); }
                        else { throw XWe.y("LDAP Query Validation","The operator {0} is not supported.",
                        new object[] {operatorName});}
                        clause.pW(")");filter.pW(clause);
                    }
			    }
			}
			// Uses the first column's other:objectClass unless Xor.Xk holds for it, in which case
			// its tablename is used. Either way this reads columns.d(0).
			string objectClass = Xor.Xk(columns.d(0).Qh("other:objectClass"))?columns.d(0).Qh("tablename")
			:columns.d(0).Qh("other:objectClass");
            if (depth == 0 && !Xor.Xk(filter.ToString())){
				filter.X(0,"(&(objectClass=" + objectClass + ")");
				filter.pW(")");
			
			} else if (depth == 0 || node == null) {
				filter.pW("(objectClass=");
				filter.pW(objectClass);
				filter.pW(")");
			}
		}

		private static string FormatValue(iF condition, XmT<li> parameters) {
            pG value = condition.W;
            // A parameter reference is replaced by the matching parameter's value, but only when a
            // match is found and its value is non-null. Otherwise the condition's own value is
            // kept.
            if (condition.W.H() && parameters != null) {
                li parameter = lv.K(parameters,condition.W.T);
                if (parameter != null && parameter.k != null) {
                    pr kind = pr.IW;
                    value = new pG((string) parameter.k,kind);
                }
            }
            // The backslash is escaped first, so the backslashes added by later steps are not
            // doubled. % turns into * last, after real * characters were escaped, so only % works
            // as a wildcard: a*b% becomes a\2ab*.
            String escaped = Xor.P(value.T,"\\","\\5c");
            escaped = Xor.P(escaped,"*","\\2a");
            escaped = Xor.P(escaped,"(","\\28");
            escaped = Xor.P(escaped,")","\\29");
            escaped = Xor.P(escaped,"\u0000","\\00");
            escaped = Xor.P(escaped,"%","*");
			return escaped;
		}

        private static bool HasColumn(XmT<Xaa> columns, string name) {
            Xmv<Xaa> enumerator = columns.g();
            try {
                while (enumerator.MoveNext()) {
            	    Xaa column = enumerator.get_Current();
                    string columnName = column.Qh("ColumnName");
                    if (Xry.K(columnName,name)) { return true; }
                }
            } finally {
                // The enumerator is disposed even when a match returns early from the loop.
                if (enumerator != null) { ((IDisposable) enumerator).Dispose(); }
            }
            return false;
        }

        private static string StripIndexSuffix(string name) {
            String result;
            if (name.Contains("_")) {
                // When Xor.XW accepts the text after the last underscore, that suffix and the
                // underscore are dropped; otherwise the name is kept whole.
                result = Xry.a(name,name.LastIndexOf("_") + 1);
                if (Xor.XW(result)) {
                    result = Xry.P(name,0,name.LastIndexOf("_"));
                } else { result = name; }
            } else { result = name; }
            return result;
        }

        private static string filterInput = "filter";
	}
}
