/*
 * Generates query text for the Couchbase Analytics service on top of QueryBasedSyntax. It allows
 * only UNION ALL as a set operation and only query expressions as statements. Table names are
 * built as backtick-quoted bucket[.flavor].table paths. Child arrays are exposed through UNNEST
 * subqueries whose synthesized ids are the parent id plus '$' and a row number. Helper syntaxes
 * for other statements are N1QL syntax objects seeded from a fresh copy of this one.
 */
namespace System.Data.CData.Couchbase {
	#region Using directives
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Text;
    using System.Data.CData.Common;
	#endregion

	internal class CouchbaseAnalyticsSyntax : QueryBasedSyntax {
		public CouchbaseAnalyticsSyntax(CouchbaseSyntax f, IDictionary<string, CouchbaseAggregate> ext, BaseSyntax.Comparisons c) : base(f, ext, c) {}

		protected internal override bool SupportsAliasedTable() { 
			bool supportsAlias = true;
			return supportsAlias;
		 }


		/// <summary>
		/// Any finite query expression whose operator is not UNION ALL is rejected before the base
		/// class renders it, so UNION, INTERSECT and the like fail early instead of producing text.
		/// </summary>
		override public void QueryExpression(QueryExpression q) {

			if (q is FiniteQueryExpression) {
				FiniteQueryExpression finq = (FiniteQueryExpression) q;
				if (finq.Op != FiniteQueryExpression.OP.UnionAll) {
					Fail("Only UNION ALL is supported when querying without enhanced SQL", finq);
				}
			 }
			base.QueryExpression(q);
		}

		/// <summary>
		/// Resolves bucket, flavor and table from the properties and quotes each part separately.
		/// For example, bucket "b" and table "t" with no flavor give "`b`.`t`", and flavor "f"
		/// makes it "`b`.`f`.`t`".
		/// </summary>
		protected internal override string UnquoteIdentifier(string identifier) { 
			string databuck = properties.Bucket(identifier);
			string dataflavor = properties.Flavor(identifier);
			string datatable = properties.Table(identifier);
			string id = CouchbaseUtils.Quote(databuck);

            if (!Util.IsEmpty(dataflavor)) {
                id = id + "." + CouchbaseUtils.Quote(dataflavor);
            }
            id = id + "." + CouchbaseUtils.Quote(datatable);

            return id;
			}
	
	    /// <summary>
	    /// Builds an UNNEST clause that turns the child collection into rows with their own id. The
	    /// id is the parent key, then '$', then the ROW_NUMBER over `$childRow`, so a parent "k"
	    /// gives children "k$1", "k$2" and so on; ExtractIdWithFallback splits such ids back apart
	    /// on '$'.
	    /// </summary>
	    protected internal override string ViewDataTableToN1QL(string uqname,string childTable,string bucket,bool hasid,bool isarray) {
		   StringBuilder sb = new StringBuilder();
		   // The parent key is META(bucket).id when the source has a document id. Otherwise it is
		   // the already synthesized id column of the parent, which nests the '$' suffixes one
		   // level deeper.
		   string idkey = CouchbaseUtils.DocumentIdKeyName(idSuffix);
		   string pk = hasid ? "META(`" + bucket + "`).id"
		                         : CouchbaseUtils.Quote(bucket) + "." +
		                         CouchbaseUtils.Quote(idkey);
		   sb.Append (" UNNEST (SELECT CONCAT(");
		   sb.Append (pk);
		   sb.Append (", '").Append ('$').Append ("', TOSTRING(ROW_NUMBER() OVER (ORDER BY `$childRow`))) AS `");
		   sb.Append (idkey);
		   sb.Append ("`");
		   // Array elements are exposed as a single `value` column, which is the column
		   // ReferenceValueField points at; object elements have their fields spread into the row
		   // instead.
		   if (isarray) {
		   		sb.Append (", `$childRow` AS `value` FROM ");
		   } else {
			    sb.Append (", `$childRow`.* FROM ");		   	
		   }
		   sb.Append ("`").Append (bucket).Append ("`");
		   // childTable is appended as given, so the caller supplies it already in query form.
		   sb.Append (".").Append (childTable);
	       sb.Append (" AS `$childRow`) AS ");
		   
		   sb.Append ("`").Append (uqname).Append ("`");
		   string tablename = sb.ToString ();
		   return tablename;
	    }

		/// <summary>
		/// With no child path the reference is the root document's META id. A child path instead
		/// points at the synthesized Document...Id column of the matching unnested table.
		/// </summary>
		protected internal override string ReferenceIDField(string qualifier) {
			string path = properties.ChildTable(qualifier);
			string quotedName;
			if (Util.IsEmpty(path)) {
				quotedName = "META(" + CouchbaseUtils.Quote(childTables.ArrayIndex ("").table) + ").id";
			} else {
				quotedName = CouchbaseUtils.Quote(childTables.ArrayIndex (path).table) + "." + CouchbaseUtils.Quote(CouchbaseUtils.DocumentIdKeyName(idSuffix));
			}
			return quotedName;
		}
		
		protected internal override string ReferenceValueField(string qualifier) {
			string path = properties.ChildTable(qualifier);
			string quotedName = CouchbaseUtils.Quote(childTables.ArrayIndex (path).table) + "." + CouchbaseUtils.Quote("value");
			return quotedName;
		}
		
		/// <summary>
		/// Accepts two or three name parts and quotes each one: ["dv","fn"] becomes "`dv`.`fn`",
		/// and ["dv","s","fn"] becomes "`dv`.`s`.`fn`". More than three parts throws with the
		/// expected form spelled out.
		/// </summary>
		protected internal override string CollectionSpec(string[] cn) {
			if (cn.Length > 3) {
				string msg = "Couchbase";
				string err = "Scoped user-defined function names must be of the form `dataverse" + DATAVERSE_SEPARATOR_CHAR + "function` or `dataverse" + DATAVERSE_SEPARATOR_CHAR + "scope" + DATAVERSE_SEPARATOR_CHAR + "function`";
				throw new CDataException(msg, err);
			}
			string rsn = CouchbaseUtils.Quote(cn [0]) + "." + CouchbaseUtils.Quote(cn [1]) + (cn.Length == 3 ? "." + CouchbaseUtils.Quote(cn [2]) : "");
			return rsn;
		}

		/// <summary>
		/// Only query expressions can be rendered for Analytics; any other statement kind throws
		/// before base.Select runs.
		/// </summary>
		override public string Select() {
			if (!(this.q is QueryExpression)) {
                string msg = "Couchbase";
                string err = "Only SELECT queries are supported when using the Analytics service";
                throw new CDataException(msg, err);
            }
			
			string result = base.Select();
            return result;
        }

		public override CouchbaseSyntax CreateHelper(Statement e) {
			CouchbaseSyntax cs = CreateHelper("");
			return cs;
		}

		/// <summary>
		/// The op argument is ignored. Every helper is a CouchbaseN1QLSyntax set up from a new copy
		/// of this syntax built by Setup().
		/// </summary>
		public override CouchbaseSyntax CreateHelper(string op) {
			CouchbaseSyntax cbas = new CouchbaseN1QLSyntax();
			cbas.Setup(Setup());
			return cbas;
		}
		
		protected internal void Setup(CouchbaseAnalyticsSyntax other) { this.KeepFrom (other); }
		
		/// <summary>
		/// Creates a new instance with the same factory, extended syntax and comparison properties,
		/// then runs Setup(other) on it so KeepFrom applies between the two.
		/// </summary>
		protected internal CouchbaseAnalyticsSyntax Setup() {
			CouchbaseAnalyticsSyntax z = new CouchbaseAnalyticsSyntax (this.CBFactory, ExtendedSyntax, properties);
			Setup (z);
			return z;
		}
	}
}
