/*
 * Expands one SELECT into several rewritten statements keyed on a mapped column. ExpandRecords
 * returns null in passthrough mode or for non-Select statements. Otherwise it clears its state,
 * records the query's column conditions with a FilterRewriter and calls the abstract Prepare
 * before building. For the first mapped column whose filter yields values, BuildRecords emits one
 * rewritten copy of the statement per value. A null result means no expansion.
 */
using System;

namespace DataProvider {
	internal abstract class SourceQueryBuilder : IColumnSource {

		#region Members

		protected internal IDatabase		Host;

		protected internal ConnectionProperties<string, string[]> Mappings = new ConnectionProperties<string, string[]>();

		protected internal ConnectionProperties<string, FilterCondition>  Conditions = new ConnectionProperties<string, FilterCondition>();
		
		protected internal string			CurrentKey;

		protected internal int				MaxDepth = -1;

		private RecordList2<NamedItem>		records = new RecordList2<NamedItem>();

		#endregion

		protected SourceQueryBuilder() {
		}

		#region Methods

		public abstract void Prepare();

		public NamedItem[] ExpandRecords(ConnectionContext context, NamedItem item) {
			if(context.IsPassthroughEnabled()) {
				return null;
			}
			Host = context;
			ParsedStatement statement = item.GetTarget();
			NamedItem[] result = null;
			if(statement.GetKind() == CommandKind.Select) {
				CurrentKey = statement.GetNode().F().ToLower();
				records.Clear();
				Mappings.Clear();
				Conditions.Clear();
				// Conditions are gathered from a clone, leaving item's own statement for
				// BuildRecords to copy.
				CollectConditions((ParsedStatement)statement.Clone2());
				Prepare();
				BuildRecords(item);
				if(records.Length() > 0) {
					result = records.ToTypedArray(typeof(NamedItem));
					records.Clear();
				}
				Mappings.Clear();
				Conditions.Clear();
			}
			return result;
		}

		private void BuildRecords(NamedItem item) {
			ParsedStatement statement = item.GetTarget();
			if(!this.HasMapping(CurrentKey)) {
				return;
			}
			Predicate filter = statement.AsSelect().Gy();
			if(filter == null) {
				return;
			}
			string[] columns = Mappings.j(CurrentKey);
			for(int index = 0; index < columns.Length; index++) {
				string column = columns[index];
				RecordList2<string> values = new RecordList2<string>();
				// A positive MaxDepth selects the chunked collector, and the rewriter then builds
				// IN lists. Otherwise the plain collector is used and each value becomes an
				// equality.
				if(MaxDepth > 0) {
					ConnectionHelper.CollectColumnNamesChunked((Expression)filter, values, column, MaxDepth);
				} else {
					ConnectionHelper.CollectColumnNames((Expression)filter, values, column);
				}
				if(values.Length() > 0) {
					for(int position = 0; position < values.Length(); position++) {
						string value = values.GetAt(position);
						try {
							FilterRewriter rewriter = new FilterRewriter(column, value, MaxDepth);
							ParsedStatement copy = statement.CloneWithoutText();
							rewriter.VisitNode(copy);
							records.Add(new NamedItem(copy, 1));
						} catch(Exception ex) {
							throw new DetailedException("", StringUtil.xB(ex));
						}
					}
					// Only the first mapped column that yields values is expanded; later columns
					// are ignored.
					return;
				}
			}
		}

		protected internal virtual bool HasMapping(string key) {
			return Mappings.ContainsKey(key);
		}

		private void CollectConditions(ParsedStatement statement) {
			FilterRewriter rewriter = new FilterRewriter(Conditions);
			try {
				rewriter.VisitNode(statement);
			} catch(Exception ex) {
				throw new DetailedException("", StringUtil.xB(ex));
			}
		}

		#endregion
	}
}
