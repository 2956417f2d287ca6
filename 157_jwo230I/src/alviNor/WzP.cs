/*
 * Holds one table's metadata (name, request and response type, XPath, description) and copies it
 * into a schema row through s(WFQ). Wzv creates one per table and calls the two-string s only for
 * child tables.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace alviNor
{
	internal sealed class WzP
	{
		public string J;

		public string o;

		public string m;

		public string k;

		public string A;

		public string n;

		public string F;

		public WzP(string tableName, string requestType, string responseType, string xpath, string description)
		{
			J = tableName;
			o = requestType;
			m = responseType;
			k = xpath;
			A = description;
		}

		public void s(string childType, string childXPath)
		{
			n = childType;
			F = childXPath;
		}

		public void s(WFQ row)
		{
			row.tH("TableName", J);
			row.tH("Description", A);
			row.tH("other:requesttype", o);
			row.tH("other:responsetype", m);
			row.tH("other:xpath", k);
			// n is set only by the two-string s, so top-level tables skip the child columns.
			if (n != null)
			{
				row.tH("other:childxpath", F);
				row.tH("other:childtype", n);
				row.tH("other:isresponseroot", "false");
			}
		}
	}
}
