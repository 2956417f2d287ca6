/*
 * Inlines WITH-clause definitions into the queries that reference them. VisitNode stores each
 * scope's or set operation's WITH entries under lowercased names and strips the clause.
 * RewriteQuerySpec rebinds table references naming a definition to its expanded query, and
 * RewriteRelation rebinds columns qualified by a definition name. Expansions are cached in
 * expanded, while pending marks names under expansion so that a self-reference is detected rather
 * than expanded again.
 */
using System;
namespace DataProviders {
	internal sealed class CteReferenceRewriter : QueryRewriter {
		private TypeMap<string, ColumnQualifier> definitions;
		private TypeMap<string, QueryNode> expanded;
		private TypeMap<string, int> pending;

		/* Methods */
		public CteReferenceRewriter()
		{
			this.definitions = null;
			TypeMap<string, QueryNode> expandedMap = new TypeMap<string, QueryNode>();
			this.expanded = expandedMap;
			TypeMap<string, int> pendingMap = new TypeMap<string, int>();
			this.pending = pendingMap;
		}
		protected override bool VisitNode(QueryNode node)
		{
			if (!(node is QueryScope) && !(node is SetOperation))
				return false;
			ExprList<ColumnQualifier> withClause = node.GetWithClause();
			bool changed = false;
			if (null != withClause) {
				this.RegisterDefinitions(withClause);
				// The clause is removed once its entries are registered, and the removal alone
				// counts as a change.
				node.SetWithClause(null);
				changed = true;
			}
			if (base.VisitNode(node) || changed)
				return true;
			return false;
		}
		protected override TableReference RewriteQuerySpec(TableReference table)
		{
			TableReference result = base.RewriteQuerySpec(table);
			ColumnQualifier definition = this.FindDefinition(result.GetTableName());
			if (null != definition) {
				string key = result.GetTableName().ToLower();
				// Example: for WITH r AS (... UNION ALL ... FROM r), the outer FROM r sets
				// pending[r] = 0 and expands the definition. The inner FROM r finds r pending,
				// sets it to 1 and stays unbound. Back out, recursive is true, so the union is
				// wrapped in a LabeledMix named r and then cached.
				if (!this.pending.ContainsKey(key)) {
					// A cached expansion is reused, so each name is expanded at most once per
					// rewriter.
					QueryNode query = this.expanded.Get(key);
					if (null == query) {
						this.pending.Put(key, 0);
						query = this.ExpandQuery(definition.GetQuery());
						bool recursive = this.pending.Get(key) > 0;
						this.pending.Remove(key);
						if (query is SetOperation)
							query = new LabeledMix((SetOperation) query, definition.GetName(), recursive);
						this.expanded.Put(key, query);
					}
					result = this.Rebind(result, definition.GetName(), query);
				} else {
					this.pending.Put(key, 1);
				}
			}
			return result;
		}
		protected override ExprNode RewriteRelation(ExprNode node)
		{
			if (null == node.GetTableRef())
				return node;
			string qualifier = node.GetTableRef().GetSchemaName();
			if (TextUtil.IsEmpty(qualifier))
				return node;
			ColumnQualifier definition = this.FindDefinition(qualifier);
			if (null == definition)
				return node;
			TableReference table;
			// Columns qualified by a definition name are rebound to the definition's unexpanded
			// query, whereas table references get the expanded one.
			if (node is PseudoColumnNode) {
				table = this.RewriteQuerySpec(node.GetTableRef());
				node = new PseudoColumnNode(this.Rebind(table, definition));
			} else if (node is ColumnRef) {
				table = this.RewriteQuerySpec(node.GetTableRef());
				node = new ColumnRef(this.Rebind(table, definition), node.GetName(), node.GetOrdinal(), node.GetColumnType(), node.GetAlias());
			} else {
				node = base.RewriteRelation(node);
			}
			return node;
		}
		private QueryNode ExpandQuery(QueryNode query)
		{
			ExecuteCommand command = new ExecuteCommand(query.Clone());
			this.VisitHolder(command);
			QueryNode result = command.GetQueryNode();
			return result;
		}
		private void RegisterDefinitions(ExprList<ColumnQualifier> withClause)
		{
			if (null == this.definitions) {
				TypeMap<string, ColumnQualifier> map = new TypeMap<string, ColumnQualifier>();
				this.definitions = map;
			}
			ExprEnumerator<ColumnQualifier> enumerator = withClause.Enumerate();
			for (; enumerator.MoveNext(); ) {
				ColumnQualifier definition = enumerator.Current;
				string key = definition.GetName().ToLower();
				this.definitions.Put(key, definition);
			}
		}
		private ColumnQualifier FindDefinition(string name)
		{
			// Keys are lowercased both when stored and when looked up, so names match
			// case-insensitively.
			ColumnQualifier definition = this.definitions.Get(name.ToLower());
			return definition;
		}
		private TableReference Rebind(TableReference table, ColumnQualifier definition)
		{
			TableReference result = this.Rebind(table, definition.GetName(), definition.GetQuery());
			return result;
		}
		private TableReference Rebind(TableReference table, string alias, QueryNode query)
		{
			// Rebuilds the reference with its raw text, alias, schema, arguments, parent, join
			// spec, window and ordering, replacing only the qualified name and the attached query.
			TableReference result = TableReference.ForQualified(table.GetRawText(), table.GetAliasName(), alias).WithSchema(table.GetSchemaName()).WithArguments(table.GetArguments()).WithParent(table.GetParent()).WithQuery(query).WithJoinSpec(table.GetJoinSpec()).WithWindow(table.GetWindow()).WithOrdering(table.GetOrdering()).Build();
			return result;
		}
	} /* class DataProviders.CteReferenceRewriter */
} /* Package DataProviders */
