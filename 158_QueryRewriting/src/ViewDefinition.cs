/*
 * Parses a view definition of the form [LOCAL | DERIVED] VIEW name [(columns)] AS query, keeping
 * the flags, the optional column list and the parsed query. Clone builds an empty view on the same
 * dialect and fills it through CopyFrom.
 */
namespace QueryRewriting {
	using System;
	public class ViewDefinition : DbObject {
		private bool isLocal;
		private bool isDerived;
		/// <summary>
		/// Stays null when the definition has no parenthesised column list.
		/// </summary>
		private ColumnCollection<NamedReference> columns = null;
		private SourceItem query = null;

		public override void Accept(ISchemaVisitor visitor) {
		}

		private ViewDefinition(SqlDialect dialect) : base(dialect) {
		}

		public ViewDefinition(CommandTextSource source, SqlDialect dialect) : base(dialect) {
			this.Parse(source);
		}

		private void Parse(CommandTextSource source) {
			SqlToken token = source.Peek();
			if (token.Is("LOCAL")) {
				this.isLocal = true;
				source.Next();
			} else if (token.Is("DERIVED")) {
				this.isDerived = true;
				source.Next();
			}
			source.Expect("VIEW");
			this.objectIdentifier = QueryParser.ParseName(source, this.context);
			this.objectName = this.objectIdentifier.GetName();
			token = source.Peek();
			if (token.Equals(SqlToken.OpenParen)) {
				source.Next();
				this.columns = QueryParser.ParseViewColumns(source, this);
				source.Expect(SqlToken.CloseParen.Text);
			}
			source.Expect("AS");
			this.query = QueryParser.ParseQuery(source, this.context);
		}

		public override object Clone() {
			ViewDefinition copy = new ViewDefinition(this.context);
			copy.CopyFrom(this);
			return copy;
		}

		/// <summary>
		/// The column list and query are shared with the source, not copied; isDerived is read
		/// through GetExpressions, which here returns that flag.
		/// </summary>
		protected override void CopyFrom(DbObject source) {
			base.CopyFrom(source);
			ViewDefinition view = (ViewDefinition)source;
			this.columns = view.GetDefinitionColumns();
			this.isLocal = view.IsLocal();
			this.isDerived = view.GetExpressions();
			this.query = view.GetQuery();
		}

		public bool IsLocal() {
			bool result = this.isLocal;
			return result;
		}

		/// <summary>
		/// Hides the inherited GetExpressions and returns the DERIVED flag instead of the
		/// expression list.
		/// </summary>
		public new bool GetExpressions() {
			bool result = this.isDerived;
			return result;
		}

		public override ColumnCollection<NamedReference> GetDefinitionColumns() {
			ColumnCollection<NamedReference> result = this.columns;
			return result;
		}

		public SourceItem GetQuery() {
			SourceItem result = this.query;
			return result;
		}
	}
}
