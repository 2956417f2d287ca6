/*
 * Reads and writes DB2 column definitions and ALTER TABLE column clauses. ToOrderBy turns an ADD,
 * ALTER, DROP or RENAME clause from a TokenReader into a node, calling ToJoin for the definition
 * that ADD carries. RenderAlterAction turns such nodes back into text, calling RenderJoin for ADD,
 * and RenderList builds the PRIMARY KEY clause from the same ColumnDefinition2 objects. Column
 * names are written through IdentifierQuoter2.Y and the shared IDENTIFIER_METRIC template, and
 * input not handled here goes to the SqlDialect2 base.
 */
namespace QueryEngine {
    using System;
    using System.Text;

    internal class Db2Dialect2 : SqlDialect2
    {
        /// <summary>
        /// Static template shared by every quoting call in this class and handed to the
        /// FormulaPrinter in RenderTableRef, so changing it changes all identifier output at once.
        /// </summary>
        static ReplacementTemplate IDENTIFIER_METRIC = ReplacementTemplate.T;

        /// <summary>
        /// Names given to ColumnTypeFormatter.M whenever a type is read, in ToJoin and in ALTER ...
        /// SET DATA TYPE; multi-word names such as CHARACTER VARYING are whole entries.
        /// </summary>
        static String[] COLUMN_TYPES = new String[] { 
            "SMALLINT",
            "INTEGER",
            "INT",
            "BIGINT",
            "DECIMAL",
            "DEC",
            "NUMERIC",
            "NUM",
            "FLOAT",
            "REAL",
            "DOUBLE",
            "DECFLOAT",
            "CHARACTER",
            "CHAR",
            "VARCHAR",
            "CHARACTER VARYING",
            "CHAR VARYING",
            "CLOB",
            "CHAR",
            "GRAPHIC",
            "VARGRAPHIC",
            "DBCLOB",
            "NCHAR",
            "NATIONAL CHAR",
            "NATIONAL CHARACTER",
            "NVARCHAR",
            "NCHAR VARYING",
            "CHARACTER",
            "NCLOB",
            "BLOB",
            "DATE",
            "TIME",
            "TIMESTAMP",
            "XML",
            "DB2SECURITYLABEL"
        };

        /// <summary>
        /// Returns only the alias part, never the table name: an empty string when
        /// HasDifferentAlias is false, otherwise a leading space and the alias run through the
        /// template, so the result can follow the name directly.
        /// </summary>
        public override String QuotedName(QueryField tableName)
        {
            StringBuilder sb = new StringBuilder();

            if (tableName.HasDifferentAlias())
            {
                sb.Append(" ");
                sb.Append(IDENTIFIER_METRIC.n(tableName.GetAlias()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Quoted tokens come back exactly as written; unquoted ones pass through StringUtil.cI.
        /// ToJoin uses this for column names, while ALTER and DROP in ToOrderBy use
        /// ColumnTypeFormatter.C instead.
        /// </summary>
        public override String RenderType(SqlToken identifier)
        {
			if(identifier.isQuoted){
				return identifier.text;
			}
			
            return StringUtil.cI(identifier.text);
        }

        /// <summary>
        /// Only QueryNode actions of kind Add, Alter, Drop or Rename are rendered here; any other
        /// action, or a kind outside the switch, falls through to the base renderer. Every string
        /// built here starts with a space.
        /// </summary>
        public override String RenderAlterAction(QueryNodeBase action)
        {
            if (action is QueryNode)
            {
                QueryNode nodeAction = (QueryNode)(action);
                ColumnList<ColumnDefinition2> columns = nodeAction.GetItems();

                switch (nodeAction.GetKind())
                {
                    // ADD
                    case ActionKind.Add:
                        // ADD, ALTER and DROP each require exactly one column; an empty list or
                        // two columns both raise SinkException instead of rendering a partial
                        // clause.
                        if (columns.C() != 1)
                            throw new SinkException("DB2Dialect", "Add column action must have one column definition.");

                        StringBuilder addColumnQuery = new StringBuilder();
                        addColumnQuery.Append(" ADD");
                        // RenderJoin already begins with a space, so none is added after ADD; the
                        // result reads " ADD <name> <type>" plus any NOT NULL and DEFAULT.
                        addColumnQuery.Append(this.RenderJoin(columns.t(0)));

                        return addColumnQuery.ToString();

                    // ALTER
                    case ActionKind.Alter:
                        if (columns.C() != 1)
                            throw new SinkException("DB2Dialect", "Alter column action must have one column definition.");

                        StringBuilder alterColumnQuery = new StringBuilder();
                        alterColumnQuery.Append(" ALTER");

                        ColumnDefinition2 alterColumnDefinition = columns.t(0);

                        alterColumnQuery.Append(" ").Append(IDENTIFIER_METRIC.n(IdentifierQuoter2.Y(alterColumnDefinition.u, IDENTIFIER_METRIC)));
                        // Only the name and the type built from fey, o and i are written for
                        // ALTER; nullability and default are not emitted even when set.
                        alterColumnQuery.Append(" SET DATA TYPE ").Append(ColumnTypeFormatter.k(alterColumnDefinition.fey, alterColumnDefinition.o, alterColumnDefinition.i));

                        return alterColumnQuery.ToString();

                    // DROP
                    case ActionKind.Drop:
                        StringBuilder dropColumnQuery = new StringBuilder();
                        dropColumnQuery.Append(" DROP");

                        if (columns.C() != 1)
                            throw new SinkException("DB2Dialect", "Drop column action must have one column definition.");

                        ColumnDefinition2 dropColumnDefinition = columns.t(0);

                        dropColumnQuery.Append(" ").Append(IDENTIFIER_METRIC.n(IdentifierQuoter2.Y(dropColumnDefinition.u, IDENTIFIER_METRIC)));

                        return dropColumnQuery.ToString();

                    // RENAME
                    case ActionKind.Rename:
                        // The cast expects a Rename node to be a RenameColumnSpec, the type
                        // ToOrderBy builds for RENAME; the first quoted name comes from L().h()
                        // and the one after TO from u().h().
                        RenameColumnSpec columnRenameAction = (RenameColumnSpec)(action);

                        StringBuilder renameColumnQuery = new StringBuilder();
                        renameColumnQuery.Append(" RENAME COLUMN");
                        renameColumnQuery.Append(" ").Append(IDENTIFIER_METRIC.n(IdentifierQuoter2.Y(columnRenameAction.L().h(), IDENTIFIER_METRIC)));
                        renameColumnQuery.Append(" TO ").Append(IDENTIFIER_METRIC.n(IdentifierQuoter2.Y(columnRenameAction.u().h(), IDENTIFIER_METRIC)));

                        return renameColumnQuery.ToString();
                }
            }

            return base.RenderAlterAction(action);
        }

        /// <summary>
        /// Peeks the first token and consumes it only when it is ADD, ALTER, DROP or RENAME; any
        /// other first token reaches the base parser with nothing read. ADD yields a ScanNode,
        /// ALTER an OrderNode and DROP a DropColumnSpec, each over a one-column list, and RENAME a
        /// RenameColumnSpec.
        /// </summary>
        public override QueryNodeBase ToOrderBy(TokenReader tokenIterator)
        {
            SqlToken nextToken = tokenIterator.PeekToken();

            if (nextToken.TextEquals("ADD"))
            {
                ColumnList<ColumnDefinition2> addColumns = new ColumnList<ColumnDefinition2>();

                // skip ADD
                tokenIterator.ReadToken();

                // Parse Column definitions to add
                addColumns.Add(this.ToJoin(tokenIterator));

                return (new ScanNode(addColumns, false, false));
            }
            else if (nextToken.TextEquals("ALTER"))
            {
                ColumnList<ColumnDefinition2> alterColumns = new ColumnList<ColumnDefinition2>();

                // skip ALTER
                tokenIterator.ReadToken();

                // Parse column name to alter
                nextToken = tokenIterator.ReadToken();
				// For ALTER only the name and the SET DATA TYPE type, length and scale are read, and
				// for DROP only the name; nullability and key flags stay at their defaults.
				ColumnDefinition2 alterDefinition = new ColumnDefinition2();
                // The raw name token goes through ColumnTypeFormatter.C with this dialect, not
                // through RenderType as in ToJoin.
                alterDefinition.u = ColumnTypeFormatter.C(nextToken, this);

                // Parse Data type definitions for alter
                nextToken = tokenIterator.PeekToken();
                if (nextToken.TextEquals("SET"))
                {
                    // skip SET
                    tokenIterator.ReadToken();

                    nextToken = tokenIterator.PeekToken();
                    if (nextToken.TextEquals("DATA"))
                    {
                        // skip DATA
                        tokenIterator.ReadToken();

                        // skip TYPE
                        tokenIterator.Prepend("TYPE");

                        NameWithAliases datatypeDefinition = ColumnTypeFormatter.M(tokenIterator, COLUMN_TYPES);
                        alterDefinition.fey = datatypeDefinition.GetName();

                        // The first alias, when present, holds the length or precision; the
                        // second holds the scale, as in ToJoin.
                        if (datatypeDefinition.GetAliases().Length >= 1)
                        {
                            alterDefinition.o = datatypeDefinition.GetAliases()[0];
                        }

                        if (datatypeDefinition.GetAliases().Length >= 2)
                        {
                            alterDefinition.i = datatypeDefinition.GetAliases()[1];
                        }

                        alterColumns.Add(alterDefinition);

                        return (new OrderNode(alterColumns));
                    }
                }
            }
            else if (nextToken.TextEquals("DROP"))
            {
                ColumnList<ColumnDefinition2> dropColumns = new ColumnList<ColumnDefinition2>();

                // skip DROP
                tokenIterator.ReadToken();

                // Parse column name to drop
                nextToken = tokenIterator.ReadToken();
				ColumnDefinition2 dropDefinition = new ColumnDefinition2();
                dropDefinition.u = ColumnTypeFormatter.C(nextToken, this);

                dropColumns.Add(dropDefinition);

                return (new DropColumnSpec(dropColumns, false));
            }
            else if (nextToken.TextEquals("RENAME"))
            {
                // skip RENAME
                tokenIterator.ReadToken();

                // COLUMN after RENAME is optional: RENAME COLUMN a TO b and RENAME a TO b reach
                // the same name parsing.
                nextToken = tokenIterator.PeekToken();
                if (nextToken.TextEquals("COLUMN"))
                {
                    // skip COLUMN
                    tokenIterator.ReadToken();
                }

                // Parse names of old column and new column
                ResultColumn oldColumnName = ColumnRefHelper.qR(tokenIterator, this);
                // As with KEY, NULL and TYPE elsewhere in this class, the expected keyword is
                // passed to Prepend before the next token is read; the old name comes from
                // ColumnRefHelper.qR and the new one from a single token through
                // ColumnTypeFormatter.C.
                tokenIterator.Prepend("TO");
                nextToken = tokenIterator.ReadToken();
                String newColumnName = ColumnTypeFormatter.C(nextToken, this);

                return (new RenameColumnSpec(oldColumnName, new ResultColumn(newColumnName)));
            }

            return base.ToOrderBy(tokenIterator);
        }

        /// <summary>
        /// Builds " &lt;name&gt; &lt;type&gt;" and then the optional suffixes. NOT NULL is written
        /// when fez is false or G is true, the flags ToJoin sets for NOT NULL and PRIMARY KEY, so a
        /// primary key column always gets NOT NULL: "ID INTEGER PRIMARY KEY" renders with NOT NULL
        /// though it was never written. DEFAULT and the C text follow when StringUtil.yv(C) is
        /// false.
        /// </summary>
        public override String RenderJoin(ColumnDefinition2 column)
        {
            StringBuilder definition = new StringBuilder();
            definition.Append(" ").Append(RenderQuotedIdentifier(column.u));
            definition.Append(" ").Append(ColumnTypeFormatter.k(column.fey, column.o, column.i));

            if (!column.fez || column.G)
                definition.Append(" NOT NULL");
            
            if (!StringUtil.yv(column.C))
            {
                definition.Append(" DEFAULT ").Append(column.C);
            }

            return definition.ToString();
        }

        /// <summary>
        /// Collects the quoted names of the columns with G set, in list order and comma-separated,
        /// and wraps them: for A (G set), B, C (G set) the result is PRIMARY KEY(&lt;A&gt;,
        /// &lt;C&gt;), with no leading space unlike RenderJoin. With no such column the base method
        /// decides.
        /// </summary>
        public override String RenderList(ColumnList<ColumnDefinition2> columns)
        {
            StringBuilder definition = new StringBuilder();
            using (ItemSequence<ColumnDefinition2> enumerator = columns.n())
            {
                while (enumerator.MoveNext())
                {
                    ColumnDefinition2 column = enumerator.Current;
                    if (column.G)
                    {
                        if (definition.Length > 0)
                            definition.Append(", ");

                        definition.Append(RenderQuotedIdentifier(column.u));
                    }
                }
            }

            if (definition.Length > 0)
            {
                definition.Insert(0, "PRIMARY KEY(");
                definition.Append(")");

                return definition.ToString();
            }

            return base.RenderList(columns);
        }

        /// <summary>
        /// Reads the name token, the type, then PRIMARY KEY, then NOT NULL, each checked once in
        /// that order. ID INT PRIMARY KEY NOT NULL sets both flags, while ID INT NOT NULL PRIMARY
        /// KEY sets only the nullability flag and leaves PRIMARY KEY in the reader.
        /// </summary>
        public override ColumnDefinition2 ToJoin(TokenReader tokenIterator)
        {
            // Parse column name
            SqlToken columnNameToken = tokenIterator.ReadToken();

            ColumnDefinition2 columnDefinition = new ColumnDefinition2();
            columnDefinition.u = RenderType(columnNameToken);

            // Parse typeString definition
            NameWithAliases typeDescriptor = ColumnTypeFormatter.M(tokenIterator, COLUMN_TYPES);

            columnDefinition.fey = typeDescriptor.GetName();

            if (typeDescriptor.GetAliases().Length >= 1)
            {
                columnDefinition.o = typeDescriptor.GetAliases()[0];
            }

            if (typeDescriptor.GetAliases().Length >= 2)
            {
                columnDefinition.i = typeDescriptor.GetAliases()[1];
            }

            SqlToken nextToken = tokenIterator.PeekToken();

            if (nextToken.TextEquals("PRIMARY"))
            {
                // skip PRIMARY
                tokenIterator.ReadToken();
                // skip KEY
                tokenIterator.Prepend("KEY");

                columnDefinition.G = true;
            }

            nextToken = tokenIterator.PeekToken();
            if (nextToken.TextEquals("NOT"))
            {
                // skip NOT
                tokenIterator.ReadToken();
                // skip NULL
                tokenIterator.Prepend("NULL");

                columnDefinition.fez = false;
            }

            return columnDefinition;
        }

        
        /// <summary>
        /// Only a RoutineReference whose name passes StringUtil.Qn against NEGATE is rendered here,
        /// by ColumnTypeFormatter.h with a FormulaPrinter for this dialect that uses
        /// IDENTIFIER_METRIC; everything else uses the base renderer.
        /// </summary>
        public override String RenderTableRef(ExpressionBase function)
        {
            if (function is RoutineReference)
            {
                RoutineReference fnFunction = (RoutineReference)(function);

                if (StringUtil.Qn(fnFunction.h(), "NEGATE"))
                {
                    FormulaPrinter defaultRenderer = FormulaPrinter.M(this);
                    // Specifies the character used to quote identifiers (table/column names)
					defaultRenderer.MM(IDENTIFIER_METRIC);

                    return ColumnTypeFormatter.h(fnFunction, defaultRenderer);
                }
            }

            return base.RenderTableRef(function);
        }
		
		/// <summary>
		/// The same quoting pair as the inline calls in RenderAlterAction: IdentifierQuoter2.Y with
		/// the template, then the template's n on the result.
		/// </summary>
		private String RenderQuotedIdentifier(String identifier)
        {
            String un_named = IDENTIFIER_METRIC.n(IdentifierQuoter2.Y(identifier, IDENTIFIER_METRIC));
            return un_named;
        }
    }
}
