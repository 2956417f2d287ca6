/*
 * Parses and holds one table alteration: the text from TABLE, an optional IF EXISTS, the table
 * name and a single ADD, DROP, ALTER or RENAME action. The dialect is asked to parse the action
 * first. The built-in ParseAlterAction runs only when there is no dialect or the dialect returns
 * null. The parsed action is kept as a SpecBase and returned by CollectNames, which hides the base
 * method of that name.
 */
using System;

namespace QueryRewriting {
	public class TableDefinition : DbObject {
		private SpecBase statement;
		private bool ifExists = false;

		public override void Accept(ISchemaVisitor visitor) {
		}

		public TableDefinition(SqlDialect dialect) : base(dialect) {
		}

		/// <summary>
		/// Builds an instance from an already parsed action, with no dialect.
		/// </summary>
		public TableDefinition(bool ifExists, SpecBase statement) : base(null) {
			this.ifExists = ifExists;
			this.statement = statement;
		}

		public TableDefinition(CommandTextSource source, SqlDialect dialect) : base(dialect) {
			source.Expect("TABLE");
			this.ifExists = QueryParser.ParseIfExists(source);
			MappingSpec name = QueryParser.ParseTableName(source, this.context);
			this.objectName = name.GetName();
			// The identifier is rebuilt from the parsed catalog, schema and name only.
			this.objectIdentifier = MappingSpec.Create(name.GetCatalog(), name.GetSchema(), this.objectName).Build();
			if (dialect != null) {
				this.statement = (SpecBase)dialect.ParseAlterTable(source);
			}
			if (null == this.statement) {
				this.statement = this.ParseAlterAction(source);
			}
		}

		/// <summary>
		/// Reports the flag set by IF EXISTS.
		/// </summary>
		public bool IsTemporary() {
			bool result = this.ifExists;
			return result;
		}

		public new SpecBase CollectNames() {
			SpecBase result = this.statement;
			return result;
		}

		public void SetStatement(SpecBase value) {
			this.statement = value;
		}

		/// <summary>
		/// The copy starts without a dialect, but base.CopyFrom copies the context, which restores
		/// it; the action statement is shared, not cloned.
		/// </summary>
		public override object Clone() {
			TableDefinition copy = new TableDefinition((SqlDialect)null);
			copy.CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(DbObject source) {
			base.CopyFrom(source);
			TableDefinition table = (TableDefinition)source;
			this.ifExists = table.ifExists;
			this.statement = table.statement;
		}

		/// <summary>
		/// Reads one action from the current token. Under ADD, the FOREIGN KEY, CONSTRAINT and
		/// PRIMARY/UNIQUE/CHECK forms return constraint statements at once. Otherwise, with or
		/// without COLUMN, a parenthesis starts a list of column definitions. Anything else is an
		/// optional IF NOT EXISTS plus one column definition, again offered to the dialect first. A
		/// keyword other than ADD, DROP, ALTER or RENAME raises a parse error naming the token, as
		/// does anything after DROP besides COLUMN or CONSTRAINT.
		/// </summary>
		private SpecBase ParseAlterAction(CommandTextSource source) {
			bool ifNotExists = false;
			bool hasColumnKeyword = false;
			bool dropIfExists = false;
			ColumnCollection<ColumnSpec> specs = new ColumnCollection<ColumnSpec>();
			SqlToken token = source.Peek();
			if (token.Is("ADD")) {
				source.Next();
				token = source.Peek();
				if (token.Is("COLUMN")) {
					source.Next();
					token = source.Peek();
					hasColumnKeyword = true;
				} else if (token.Is("FOREIGN")) {
					source.Next();
					source.Expect("KEY");
					source.Expect(SqlToken.OpenParen.Text);
					ColumnCollection<NamedReference> columns = QueryParser.ParseColumnList(source, this);
					source.Expect(SqlToken.CloseParen.Text);
					source.Expect("REFERENCES");
					MappingSpec referencedTable = QueryParser.ParseName(source, this.context);
					source.Expect(SqlToken.OpenParen.Text);
					ColumnCollection<NamedReference> referencedColumns = QueryParser.ParseColumnList(source, this);
					source.Expect(SqlToken.CloseParen.Text);
					return new ForeignKeyStatement(columns, referencedTable, referencedColumns);
				} else if (token.Is("CONSTRAINT")) {
					source.Next();
					MappingSpec constraintName = QueryParser.ParseName(source, this.context);
					ConstraintSpec constraint = QueryParser.ParseConstraint(source, this);
					return new ConstraintStatement(constraintName, constraint);
				} else if (token.Is("PRIMARY") || token.Is("UNIQUE") || token.Is("CHECK")) {
					ConstraintSpec constraint = QueryParser.ParseConstraint(source, this);
					return new ConstraintStatement(constraint);
				}
				if (token.Equals(SqlToken.OpenParen)) {
					QueryParser.ParseColumnDefinitions(source, specs, this.context);
				} else {
					if (token.Is("IF")) {
						source.Next();
						source.Expect("NOT");
						source.Expect("EXISTS");
						ifNotExists = true;
					}
					ColumnSpec spec = null;
					if (this.context != null) {
						spec = this.context.ParseColumnDefinition(source);
					}
					if (null == spec) {
						spec = QueryParser.ParseColumnDefinition(source, this.context);
					}
					specs.Add(spec);
				}
				return new AddColumnStatement(specs, hasColumnKeyword, ifNotExists);
			}
			if (token.Is("DROP")) {
				source.Next();
				// Unlike under ADD, the keyword after DROP is consumed here, so the CONSTRAINT
				// branch goes straight to the name.
				token = source.Next();
				if (token.Is("COLUMN")) {
					dropIfExists = QueryParser.ParseIfExists(source);
					token = source.Peek();
					ColumnCollection<NamedReference> columns;
					if (token.Equals(SqlToken.OpenParen)) {
						source.Next();
						columns = QueryParser.ParseColumnList(source, this);
						source.Expect(SqlToken.CloseParen.Text);
					} else {
						columns = QueryParser.ParseColumnList(source, this);
					}
					// Dropped columns are carried as specs holding only their name.
					foreach (NamedReference column in columns) {
						ColumnSpec spec = new ColumnSpec();
						spec.Name = column.GetName();
						specs.Add(spec);
					}
					return new DropColumnSpec(specs, dropIfExists);
				}
				if (token.Is("CONSTRAINT")) {
					MappingSpec constraintName = QueryParser.ParseName(source, this.context);
					return new DropConstraintStatement(constraintName);
				}
				string text = "Unrecognized keyword: {0}";
				object[] array = new object[1];
				array[0] = token.Text;
				throw source.CreateError(ErrorFactory2.FormatMessage(text, array));
			}
			if (token.Is("ALTER")) {
				source.Next();
				source.Expect("COLUMN");
				ColumnSpec spec = QueryParser.ParseColumnDefinition(source, this.context);
				specs.Add(spec);
				return new AlterColumnStatement(specs);
			}
			if (token.Is("RENAME")) {
				source.Next();
				token = source.Peek();
				if (token.Is("COLUMN")) {
					// This consumes the peeked COLUMN; the old and new names are each taken as a
					// single raw token.
					source.Expect("COLUMN");
					string oldName = source.Next().Text;
					source.Expect("TO");
					string newName = source.Next().Text;
					return new RenameColumnSpec(new NamedExpression(oldName), new NamedExpression(newName));
				}
				// Without COLUMN the statement must be RENAME TO a new table name.
				source.Expect("TO");
				MappingSpec newTable = QueryParser.ParseTableName(source, this.context);
				return new RenameTableStatement(MappingSpec.Create(newTable.GetCatalog(), newTable.GetSchema(), newTable.GetName()).Build());
			} else {
				string message = "Unrecognized keyword: {0}";
				object[] args = new object[1];
				args[0] = token.Text;
				throw source.CreateError(ErrorFactory2.FormatMessage(message, args));
			}
		}
	}
}
