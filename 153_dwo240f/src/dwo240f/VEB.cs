/*
 * Turns a selectedcolumns request attribute into one extra query parameter. VEB.w walks the
 * statement's uu() columns and maps each one through its table entry's other:apiname value,
 * falling back to the column name. It joins the results with commas. The attribute's own value
 * becomes the parameter name, and it is written with the list as a paramname#/paramvalue# pair,
 * the same pair VEr.m writes for filters.
 */
using MelmeTro;
using System;

namespace dwo240f {
    internal sealed class VEB {
        internal static char[] sk;
        
        static internal void w(RSBItem request, XM table, gYX statement) {
		    if (!LA.Gh(request.GetAttr("selectedcolumns"))) {
		        gXL<gXg> columns = statement.uu();
		        String names = "";
		        String paramName = request.GetAttr("selectedcolumns");
		
		        // An attribute value of zero length is refused before any column is read.
		        if (paramName.Length < 1) {
		            throw new RSBException("HttpAdoUtils", "selectedcolumns the api name of query parameter input for specifying selected columns.");
		        }
		
		        gXu<gXg> enumerator = columns.Q();
		        try {
		            while (enumerator.MoveNext()) {
		                gXg column = enumerator.Current;
		                string columnName = column.R();
		                DDW info = table.S(columnName);
		                string apiName = "";
		            
		                if (!LA.Gh(info.ML("other:apiname"))) {
		                    apiName = info.ML("other:apiname");
		                } else {
		                    apiName = columnName;
		                }

		                if (LA.Gh(names)) {
		                    names += apiName;
		                } else {
		                    // The first name is taken as is; later names are added after a comma
		                    // only when LA.ob(names, apiName, true) is false.
		                    if (!LA.ob(names, apiName, true)) {
		                        names = names + "," + apiName;
		                    }
		                }
		            }
		        } finally {
		            if (enumerator != null) {
		                ((IDisposable) enumerator).Dispose();
		            }
		        }

		        request.SetAttr("paramname#", paramName);
		        request.SetAttr("paramvalue#", names);
		    }
        }
    }
}
