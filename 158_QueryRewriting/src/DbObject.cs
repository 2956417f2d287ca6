/*
 * Base for named schema objects built by the parser, holding the dialect, name, identifier, column
 * names, expressions and dependencies that subclasses fill while parsing. Subclasses clone by
 * constructing an empty instance and calling CopyFrom, which chains through base.CopyFrom so each
 * level copies its own fields. FindColumn and ResolveObjectByName together resolve a possibly
 * qualified column reference. They check it against this object's identifier and the columns a
 * subclass returns from GetDefinitionColumns.
 */
using System;

namespace QueryRewriting {
	using System;
	public abstract class DbObject : INamedExpression, ColumnTarget {
		protected SqlDialect context;
		protected string objectName;
		protected MappingSpec objectIdentifier;
		protected ColumnCollection<string> columnNames = new ColumnCollection<string>();
		protected ColumnCollection<RowMatch> expressions = new ColumnCollection<RowMatch>();
		protected int sequenceNumber = 0;
		protected ColumnCollection<DependencyEntry> dependencies = null;

		protected DbObject(SqlDialect dialect) {
			this.context = dialect;
		}

		public abstract void Accept(ISchemaVisitor visitor);

		public abstract object Clone();

		public SqlDialect GetContext() {
			SqlDialect result = this.context;
			return result;
		}

		/// <summary>
		/// Prefers the explicit object name, then the identifier's parent name, and returns an
		/// empty string rather than null when neither exists.
		/// </summary>
		public string GetKeyword() {
			MappingSpec parent;
			string result;
			if (QueryParser.HasText(this.objectName)) {
				result = this.objectName;
			} else if (this.GetIdentifier() != null) {
				parent = this.GetIdentifier().GetParent();
				if (parent != null && parent.GetName() != null) {
					result = parent.GetName();
				} else {
					result = "";
				}
			} else {
				result = "";
			}
			return result;
		}

		public int GetSequenceNumber() {
			return this.sequenceNumber;
		}

		public virtual MappingSpec GetIdentifier() {
			MappingSpec result = this.objectIdentifier;
			return result;
		}

		public virtual void SetIdentifier(MappingSpec identifier) {
			this.objectIdentifier = identifier;
		}

		public void SetObjectName(string name) {
			this.objectName = name;
		}

		public ColumnCollection<string> GetColumnNames() {
			ColumnCollection<string> result = this.columnNames;
			return result;
		}

		/// <summary>
		/// The base returns a fresh empty collection on every call, so objects without a column
		/// list expose no columns to FindColumn or CollectNames.
		/// </summary>
		public virtual ColumnCollection<NamedReference> GetDefinitionColumns() {
			ColumnCollection<NamedReference> result = new ColumnCollection<NamedReference>();
			return result;
		}

		public virtual void ApplyColumns(ColumnCollection<NamedReference> columns) {
		}

		public virtual void SetDependencies(ColumnCollection<DependencyEntry> entries) {
			this.dependencies = entries;
		}

		public virtual ColumnCollection<DependencyEntry> GetDependencies() {
			ColumnCollection<DependencyEntry> result = this.dependencies;
			return result;
		}

		public virtual bool IsReadOnly() {
			bool result = false;
			return result;
		}

		public virtual bool IsDeferred() {
			bool result = false;
			return result;
		}

		public virtual TableRef GetRelation() {
			TableRef result = null;
			return result;
		}

		public virtual void AddRelation(TableRef relation) {
		}

		public virtual void RemoveRelation(TableRef relation) {
		}

		/// <summary>
		/// Formatter errors are turned into error text, so ToString does not throw from rendering.
		/// </summary>
		public override string ToString() {
			string result;
			try {
				CodeContext formatter = CodeContext.Create();
				formatter.Write(this);
				return formatter.GetText();
			}
			catch (Exception ex) {
				result = StringUtil.ErrorText(ex);
			}
			return result;
		}

		/// <summary>
		/// Column names are copied through the collection's Clone, and the expressions are copied
		/// into a new collection holding the same RowMatch elements. Changing either list on the
		/// copy leaves the source's list alone, but the identifier and dependencies are shared by
		/// reference.
		/// </summary>
		protected virtual void CopyFrom(DbObject source) {
			this.context = source.context;
			this.columnNames = ((source.columnNames != null) ? ((ColumnCollection<string>)source.columnNames.Clone()) : null);
			this.objectName = source.objectName;
			this.objectIdentifier = source.objectIdentifier;
			this.dependencies = source.dependencies;
			if (source.expressions != null) {
				this.expressions = new ColumnCollection<RowMatch>();
				foreach (RowMatch expression in source.expressions) {
					this.expressions.Add(expression);
				}
			} else {
				this.expressions = null;
			}
		}

		public ColumnCollection<RowMatch> GetExpressions() {
			return this.expressions;
		}

		public void SetExpressions(ColumnCollection<RowMatch> values) {
			this.expressions = values;
		}

		public ColumnCollection<string> CollectNames() {
			ColumnCollection<string> names = new ColumnCollection<string>();
			foreach (NamedReference column in this.GetDefinitionColumns()) {
				names.Add(column.GetName());
			}
			ColumnCollection<string> result = names;
			return result;
		}

		/// <summary>
		/// A non-empty qualifier is first resolved against this object, and a resolved source is
		/// asked for the column directly; otherwise the definition columns are scanned. When
		/// ResolveObjectByName returned an identifier, an owned column passes only if its owner's
		/// name or alias equals the qualifier or the identifier's name or alias. Ownerless columns
		/// always pass. With no qualifier, or one that matched nothing, every column passes.
		/// </summary>
		public NamedReference FindColumn(string qualifier, string columnName) {
			if (columnName == null) {
				return null;
			}
			MappingSpec table = null;
			if (qualifier != null && qualifier.Length > 0) {
				table = this.ResolveObjectByName(qualifier);
				if (table != null && table.IsResolved()) {
					SourceItem source = table.GetSource();
					NamedReference found = source.FindColumn(null, columnName);
					if (found != null) {
						return found;
					}
				}
			}
			ColumnCollection<NamedReference> columns = this.GetDefinitionColumns();
			for (int i = 0; i < columns.Size(); i++) {
				NamedReference column = columns.Get(i);
				string name = column.GetName();
				string alias = column.GetAlias();
				MappingSpec owner = column.GetOwner();
				bool matches = false;
				if (table != null) {
					string resolvedName = table.GetName();
					string resolvedAlias = table.GetAlias();
					if (owner != null) {
						if (qualifier.Equals(owner.GetName()) || qualifier.Equals(owner.GetAlias())) {
							matches = true;
						} else if (resolvedName.Equals(owner.GetName()) || resolvedName.Equals(owner.GetAlias())) {
							matches = true;
						} else if (resolvedAlias.Equals(owner.GetName()) || resolvedAlias.Equals(owner.GetAlias())) {
							matches = true;
						} else {
							matches = false;
						}
					} else {
						matches = true;
					}
				} else {
					matches = true;
				}
				if (matches) {
					// Named expressions are found by name or alias, any other column only by
					// alias.
					if (column is NamedExpression) {
						if (StringSlice.Matches(columnName, name) || StringSlice.Matches(columnName, alias)) {
							return column;
						}
					} else if (StringSlice.Matches(columnName, alias)) {
						return column;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Checks only this object's own identifier. With both a name and an identifier, it returns
		/// the identifier when the name equals its alias or name, ignoring case, and null
		/// otherwise. If either is null it returns the identifier as is, so a null name matches
		/// whatever identifier is set.
		/// </summary>
		public virtual MappingSpec ResolveObjectByName(string name) {
			MappingSpec result = null;
			MappingSpec identifier = this.GetIdentifier();
			bool hasBoth = identifier != null && name != null;
			if (hasBoth) {
				bool matches = StringUtil.EqualsIgnoreCase(name, identifier.GetAlias()) || StringUtil.EqualsIgnoreCase(name, identifier.GetName());
				if (matches) {
					result = identifier;
				}
			} else {
				result = identifier;
			}
			return result;
		}
	}
}
