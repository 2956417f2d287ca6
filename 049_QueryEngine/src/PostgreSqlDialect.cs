/*
 * PostgreSQL dialect that parses COPY statements and the ALTER TABLE action clauses ADD, ALTER,
 * DROP and RENAME, and renders the matching SQL fragments, column definitions and primary key
 * lists. ExprOf returns null for anything that does not start with COPY. ToOrderBy returns null
 * for clauses it hands back, after moving the reader back to where the clause began, and sends
 * unknown clauses to the base dialect. Rendering quotes identifiers by passing them through
 * DialectRegistry.Y and then QuoteWhole of the StandardQuotes template. Auto-increment integer and
 * bigint columns are written as serial and bigserial.
 */
using System;

namespace QueryEngine {
	/**
	 * <p>Provides PostgreSQL specific SQL language constraints and
	 * logic.</p>
	 */
	class PostgreSqlDialect : SqlDialect2 {

		/// <summary>
		/// This is the same StandardQuotes object, not a copy, so any setter called on it changes
		/// quoting here and everywhere else it is used. With this template QuoteWhole wraps the
		/// full text in double quotes once and leaves case and dots alone.
		/// </summary>
		private static ReplacementTemplate DEFAULT_POSTGRESQL_QUOTER =
			ReplacementTemplate.StandardQuotes;

		/// <summary>
		/// Parses COPY table [(columns)] FROM 'file' [WITH] options into a CopyStatement. If the
		/// first token is not the word COPY, the method returns null and consumes nothing.
		/// </summary>
		public override IQueryNode ExprOf(TokenReader reader) {
			SqlToken token = reader.PeekToken();
			if (token.kind != TokenKind.Word || !token.TextEquals("COPY")) {
				return null;
			}

			IQueryNode command = null;
			reader.ReadToken();

			QueryField tableField = NodeParser.qB(reader, this);
			// The table name is checked with StringUtil.yv before anything else is read, and a
			// match throws a parse error.
			if (StringUtil.yv(tableField.GetColumnName())) {
				throw reader.CreateError(
					ErrorFactory2.h(@"Expected table name but statement ended prematurely.")
				);
			}
			// A new QueryField is built from the parsed schema, table and column names, and it
			// becomes the source of every column below.
			QueryField copyTable = new QueryField(tableField.GetSchemaName(), tableField.GetTableName(), tableField.GetColumnName());

			ColumnList<ColumnBase> columns = new ColumnList<ColumnBase>();
			// An explicit column list is read up to the closing parenthesis. A comma before a name
			// is skipped and quoted names keep their quote characters, so (id, "Name") yields id
			// and "Name". Without a list, the columns hold a single ColumnProjection over the
			// table.
			if (reader.PeekToken().TextEquals("(")) {
				reader.ReadToken();
				do {
					token = reader.ReadToken();
					if (token.TextEquals(",")) {
						token = reader.ReadToken();
					}
					string column = token.isQuoted ? token.openQuote + token.text + token.closeQuote : token.text;
					columns.Add(new ResultColumn(copyTable, column));
				} while (!reader.PeekToken().TextEquals(")"));
				reader.ReadToken();
			} else {
				columns.Add(new ColumnProjection(copyTable));
			}
			reader.Prepend("FROM");

			// The file name and the option text are cut by index from this raw string, not read as
			// tokens.
			String data = reader.ReadRest();
			int i = reader.GetPosition();
			// FROM '....'
			TextBuilder fileName = new TextBuilder();
			// The file name is the text between the next two single quotes after the reader
			// position. For example, FROM '/tmp/a.csv' gives /tmp/a.csv. Without one, a parse error is thrown.
			while (i < data.Length && data[i] != '\'') {
				++i;
			}
			for (i += 1; i < data.Length && data[i] != '\''; ++i) {
				fileName.NV(data[i]);
			}
			if (i >= data.Length) {
				throw reader.CreateError(
					ErrorFactory2.h(@"Expected quoted source but statement ended prematurely.")
				);
			}
			// consume through the ending quote
			i += 1;
			// Moving the reader past the closing quote makes the next token the one that follows
			// the file name.
			reader.SetPosition(i);
			// WITH (....
			token = reader.PeekToken();
			if (token.TextEquals("WITH")) {
				reader.ReadToken(); // consume WITH
			}
			i = reader.GetPosition();
			// The option text runs from the position after WITH, or after the file name when WITH
			// is absent, and is stored as a plain string.
			String optionString = StringUtil2.S(data, i);
			// All remaining tokens are consumed, so the reader is empty once the COPY statement is
			// built.
			while (reader.HasMoreTokens()) {
				reader.ReadToken();
			}
			command = new CopyStatement(
				copyTable,
				columns,
				fileName.ToString(),
				optionString,
				this
			);
			return command;
		}

		/// <summary>
		/// Quoted type tokens keep their text as written, and unquoted ones go through
		/// StringUtil.cH.
		/// </summary>
		public override String RenderType(SqlToken term) {
			String returnString = null;
			if (term.isQuoted) {
				returnString = term.text;
			} else {
				returnString = StringUtil.cH(term.text);
			}
			return returnString;
		}

		/// <summary>
		/// Renders one ALTER TABLE action as a fragment that starts with a space. Column add, drop
		/// and alter require exactly one column definition and throw SinkException otherwise.
		/// Rename actions read their names from the RenameTableAction or RenameColumnSpec object.
		/// Any other action, or a QueryNode of another kind, is rendered by the base class.
		/// </summary>
		public override String RenderAlterAction(QueryNodeBase action) {
			if (action is QueryNode) {
				QueryNode op = (QueryNode)action;
				ColumnList<ColumnDefinition2> changeColumns = op.GetItems();
				ActionKind opType = op.GetKind();
				if (opType == ActionKind.AddColumn) {
					// handle adding new column(s)
					if (changeColumns.GetCount() != 1) {
						throw new SinkException("PostgreSqlDialect", "Add column action must have one column definition.");
					}
					TextBuilder addSql = new TextBuilder();
					// append add
					addSql.NV(" ADD COLUMN");
					// add new column spec
					addSql.NV(" ").NV(RenderJoin(changeColumns.GetItemAt(0)));
					return addSql.ToString();
				} else if (opType == ActionKind.DropColumn) {
					// handle dropping column(s)
					if (changeColumns.GetCount() != 1) {
						throw new SinkException("PostgreSqlDialect", "Drop column action must have one column definition.");
					}
					TextBuilder dropSql = new TextBuilder();
					// append drop
					dropSql.NV(" DROP COLUMN");
					// IsFinal on the action turns on IF EXISTS, giving DROP COLUMN IF EXISTS
					// followed by the quoted name.
					if (op.IsFinal()) {
						dropSql.NV(" IF EXISTS");
					}
					// append column name to drop
					ColumnDefinition2 columnToDrop = changeColumns.GetItemAt(0);
					dropSql.NV(" ").NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(columnToDrop.qualifier, DEFAULT_POSTGRESQL_QUOTER)));
					return dropSql.ToString();
				} else if (opType == ActionKind.AlterColumn) {
					// handle alter of column(s)
					if (changeColumns.GetCount() != 1) {
						throw new SinkException("PostgreSqlDialect", "Alter column action must have one column definition.");
					}
					TextBuilder alterSql = new TextBuilder();
					// append alter command
					alterSql.NV(" ALTER COLUMN");
					// append column name to alter
					ColumnDefinition2 columnToAlter = changeColumns.GetItemAt(0);
					alterSql.NV(" ").NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(columnToAlter.qualifier, DEFAULT_POSTGRESQL_QUOTER)));
					// The new type is built by FormatSizedType from sqlType, prefix and alias, and
					// it follows SET DATA TYPE.
					alterSql.NV(" SET DATA TYPE ").NV(SqlColumnHelper.FormatSizedType(
						columnToAlter.sqlType, columnToAlter.prefix, columnToAlter.alias));
					return alterSql.ToString();
				} else if (opType == ActionKind.RenameTable) {
					// rename table
					RenameTableAction alterAction = (RenameTableAction)action;
					TextBuilder renameTable = new TextBuilder();
					renameTable.NV(" RENAME TO");
					renameTable.NV(" ").NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(alterAction.GetNewTable().GetColumnName(), DEFAULT_POSTGRESQL_QUOTER)));
					return renameTable.ToString();
				} else if (opType == ActionKind.RenameColumn) {
					// handle rename of a column
					RenameColumnSpec alter = (RenameColumnSpec)action;
					TextBuilder alterSql = new TextBuilder();
					// append rename command
					alterSql.NV(" RENAME COLUMN");
					alterSql.NV(" ").NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(alter.GetOldColumn().GetAlias(), DEFAULT_POSTGRESQL_QUOTER)));
					alterSql.NV(" TO ").NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(alter.GetNewColumn().GetAlias(), DEFAULT_POSTGRESQL_QUOTER)));
					return alterSql.ToString();
				}
			}
			return base.RenderAlterAction(action);
		}

		/// <summary>
		/// Parses one ALTER TABLE action starting at the reader's current token. ADD yields
		/// constraint or column nodes, ALTER yields a column type change, DROP yields a column
		/// drop, and RENAME yields a table or column rename; any other leading word goes to the
		/// base dialect.
		/// </summary>
		public override QueryNodeBase ToOrderBy(TokenReader reader) {

			QueryNodeBase action;
			SqlToken token = reader.PeekToken();
			if (token.TextEquals("ADD")) {
				ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();
				int start = reader.GetPosition();
				reader.ReadToken();
				token = reader.PeekToken();
				// ADD FOREIGN is not handled here: the reader goes back to ADD and null is
				// returned.
				if (token.TextEquals("FOREIGN")) {
					reader.SetPosition(start);
					return null;
				}
				// A named constraint keeps the name from NodeParser.Z together with its
				// definition. PRIMARY, UNIQUE and CHECK without a name build the node from the
				// definition alone.
				if (token.TextEquals("CONSTRAINT")) {
					reader.ReadToken();
					QueryField constraint = NodeParser.Z(reader, this);
					NodeOperation constraintDefinition =
							NodeParser.qV(reader, new AlterTableStatement2(this));
					action = new ExpressionNode(
						constraint, constraintDefinition);
				} else if (token.TextEquals("PRIMARY") || token.TextEquals("UNIQUE") || token.TextEquals("CHECK")) {
					NodeOperation constraintDefinition =
							NodeParser.qV(reader, new AlterTableStatement2(this));
					action = new ExpressionNode(constraintDefinition);
				} else {
					// Anything else after ADD is read as one column definition, with the COLUMN
					// keyword optional.
					if (token.TextEquals("COLUMN")) {
						reader.ReadToken();
					}
					columns.Add(ToJoin(reader));
					action = new ScanNode(columns, false, false);
				}
			} else if (token.TextEquals("ALTER")) {
				int start = reader.GetPosition();
				reader.ReadToken();
				// After an optional COLUMN, this token is the column name.
				token = reader.ReadToken();
				if (token.TextEquals("COLUMN")) {
					token = reader.ReadToken();
				}
				ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();
				ColumnDefinition2 column = new ColumnDefinition2();
				column.qualifier = SqlColumnHelper.ResolveColumnName(token, this);
				token = reader.PeekToken();
				// Both SET DATA TYPE and TYPE are accepted. SET followed by anything but DATA
				// returns null, and the reader goes back to ALTER so the caller can parse it.
				if (token.TextEquals("SET")) {
					reader.ReadToken();
					token = reader.PeekToken();
					if (!token.TextEquals("DATA")) {
						reader.SetPosition(start);
						return null;
					}
					reader.ReadToken();
					token = reader.PeekToken();
				}
				// After TYPE, the parsed type's name becomes sqlType and its first alias, if there
				// is one, becomes prefix. When neither SET DATA nor TYPE comes next, the reader
				// goes back to ALTER and null is returned.
				if (token.TextEquals("TYPE")) {
					reader.ReadToken();
					NameWithAliases type = SqlColumnHelper.ParseDataType(reader, null);
					column.sqlType = type.GetName();
					if (type.GetAliases().Length >= 1) {
						column.prefix = type.GetAliases()[0];
					}
					columns.Add(column);
					action = new OrderNode(columns);
				} else {
					reader.SetPosition(start);
					action = null;
				}
			} else if (token.TextEquals("DROP")) {
				int start = reader.GetPosition();
				reader.ReadToken();
				token = reader.ReadToken();
				// DROP CONSTRAINT is left to the caller: the reader goes back to DROP and null is
				// returned.
				if (token.TextEquals("CONSTRAINT")) {
					reader.SetPosition(start);
					return null;
				}
				if (token.TextEquals("COLUMN")) {
					token = reader.ReadToken();
				}
				bool ifExists = false;
				// IF sets ifExists, and after the Prepend call the next token read is taken as the
				// column name.
				if (token.TextEquals("IF")) {
					reader.Prepend("EXISTS");
					token = reader.ReadToken();
					ifExists = true;
				}
				ColumnList<ColumnDefinition2> columns = new ColumnList<ColumnDefinition2>();
				ColumnDefinition2 column = new ColumnDefinition2();
				column.qualifier = SqlColumnHelper.ResolveColumnName(token, this);
				columns.Add(column);
				action = new DropColumnSpec(columns, ifExists);

				// Rename table
			} else if (token.TextEquals("RENAME")) {
				reader.ReadToken();
				
				token = reader.PeekToken();
				// RENAME TO gives a new table name. Otherwise the clause is a column rename with
				// COLUMN optional: the old column is parsed by NodeParser.qR and the new name is
				// read after the Prepend("TO") call.
				if (token.TextEquals("TO")) {
					reader.ReadToken();
					token = reader.ReadToken();
					String newTableName = SqlColumnHelper.ResolveColumnName(token, this);
					action = new RenameTableAction(new QueryField(newTableName));

				} else {
					// Rename column
					token = reader.PeekToken();
					if (token.TextEquals("COLUMN")) {
						reader.ReadToken();
					}
					ColumnBase oldColumn = NodeParser.qR(reader, this);
					reader.Prepend("TO");
					token = reader.ReadToken();
					string newColumn = SqlColumnHelper.ResolveColumnName(token, this);
					action = new RenameColumnSpec(oldColumn, new ResultColumn(newColumn));
				}
			}
			else {
				action = base.ToOrderBy(reader);
			}
			return action;
		}

		/// <summary>
		/// Writes the quoted column name, then either a serial type or the sized type, and then
		/// DEFAULT with the description text unless StringUtil.yv holds for that text. When
		/// StringUtil.yv is false for defaultValue, the serial path is taken: integer gives serial,
		/// bigint gives bigserial, and any other type throws SinkException. For example, a bigint
		/// id column comes out as "id" bigserial.
		/// </summary>
		public override string RenderJoin(ColumnDefinition2 column) {
			TextBuilder sb = new TextBuilder();
			sb.NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(column.qualifier, DEFAULT_POSTGRESQL_QUOTER)));
			if (!StringUtil.yv(column.defaultValue)) {
				// auto increment columns map to the serial types
				if (StringUtil.Qn(column.sqlType, "integer")) {
					sb.NV(" serial");
				} else if (StringUtil.Qn(column.sqlType, "bigint")) {
					sb.NV(" bigserial");
				} else {
					throw new SinkException("PostgreSQLDialect", 
						"The datatype \"" + column.sqlType + 
						"\" does not support auto increment."
					);
				}
			} else {
				sb.NV(" ").NV(SqlColumnHelper.FormatSizedType(column.sqlType, column.prefix, column.alias));
			}
			if (!StringUtil.yv(column.description)) {
				sb.NV(" DEFAULT ").NV(column.description);
			}
			string returnString = sb.ToString();
			return returnString;
		}

		/// <summary>
		/// Collects the quoted names of primary key columns in list order, separated by commas. KV
		/// then inserts PRIMARY KEY( at index 0 and a closing parenthesis is appended, giving
		/// PRIMARY KEY("id", "org") for primary keys id and org when Y keeps the names. If no
		/// primary key name was written, the base rendering is returned.
		/// </summary>
		public override string RenderList(ColumnList<ColumnDefinition2> columns) {
			TextBuilder sb = new TextBuilder();
			foreach (ColumnDefinition2 column in columns) {
				if (column.isPrimaryKey) {
					if (sb.k() > 0) {
						sb.NV(", ");
					}
					sb.NV(DEFAULT_POSTGRESQL_QUOTER.QuoteWhole(DialectRegistry.Y(column.qualifier, DEFAULT_POSTGRESQL_QUOTER)));
				}
			}
			if (sb.k() > 0) {
				sb.KV(0, "PRIMARY KEY(");
				sb.NV(")");
				return sb.ToString();
			} else {
				return base.RenderList(columns);
			}
		}

		public override ColumnDefinition2 ToJoin(TokenReader reader) {
			ColumnDefinition2 column = SqlColumnHelper.ParseColumnDefinition(reader, null, this);
			return column;
		}

		/// <summary>
		/// A RoutineReference whose h() value matches NEGATE under StringUtil.Qn is formatted by a
		/// printer created for this dialect, and every other expression goes to the base class.
		/// </summary>
		public override String RenderTableRef(ExpressionBase exp) {
			if (exp is RoutineReference && StringUtil.Qn(((RoutineReference)exp).h(), "NEGATE")) {
				FormulaPrinter printer = FormulaPrinter.CreateForSettings(this);
				// apply the quoter, so we know that the name is quoted appropriately
				printer.SetGrammar(DEFAULT_POSTGRESQL_QUOTER);
				return SqlColumnHelper.FormatArguments((RoutineReference)exp, printer);
			}
			return base.RenderTableRef(exp);
		}
	}
}
