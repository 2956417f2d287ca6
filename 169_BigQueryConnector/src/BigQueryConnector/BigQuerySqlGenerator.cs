/*
 * Writes BigQuery SQL text by overriding parts of a base query writer. Prepare gives FilterCommand
 * and rVg statements that have no condition a TrueLiteral. For Bko and BzX statements it builds a
 * FieldPathMapper from the table schema. WriteSelectList, BuildRowSql, BuildInsertSql and
 * BuildMergeSql then use that mapper to write columns and values grouped by root field. Before a
 * literal value is written, currentColumn is set to the target column's schema record so that
 * WriteStringLiteral can convert the value through CoerceLiteral. Errors raised during generation
 * are kept in pendingError and only raised when ThrowPendingError is called.
 */
using System;
using EvdeFenODBCDA.ISV;
using EvdeFenODBCDA;
namespace BigQueryConnector
{
    /// <summary>
    /// GoogleBigQuery-specific SQL generator
    /// </summary>
    internal sealed class BigQuerySqlGenerator : BigQueryQueryWriter
    {
        /// <summary>
        /// Ref needed when building INSERT statements
        /// </summary>
        private DataReader dataReader = null;

        /// <summary>
        /// Ref to function writer in use when building INSERT
        /// </summary>
        private FieldPathMapper fieldMapper = null;

        /// <summary>
        /// Schema of the column whose value is being written
        /// </summary>
        private ColumnRecord currentColumn = null;

        /// <summary>
        /// Ref for parsing aggregates
        /// </summary>
        private JsonTokenizer jsonTokenizer = null;

        /// <summary>
        /// Set reference to the IOData structure
        /// </summary>
        /// <param name="ioData"></param>
        public void SetOptions(DataReader ioData)
        {
            // BuildMergeSql takes its row-streaming path only when this reader is set. While it is
            // null, that method falls straight through to the base writer.
            dataReader = ioData;
        }

        /// <summary>
        /// If there is an error flagged, raise an exception
        /// </summary>
        public void ThrowPendingError()
        {
            // Some catch blocks keep only the first error (WriteStringLiteral's outer catch,
            // BuildSubquery). Others overwrite whatever is stored (WriteStringLiteral's inner
            // catches, BuildMergeSql).
            if (pendingError != null)
            {
                // pendingError is not cleared here, so every later call throws the same exception
                // again.
                throw pendingError;
            }
        }

        /// <summary>
        /// Error flagged when generating text
        /// </summary>
        private BigQueryException pendingError = null;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="oDbcConnector"></param>
        public BigQuerySqlGenerator(SqlDialect oDbcConnector)
            : base(oDbcConnector)
        {
        }

        /// <summary>
        /// Server-specific query preparation
        /// </summary>
        /// <param name="statement"></param>
        public void Prepare(CommandSource statement)
        {
            /*
             * Add an always-true condition when the statement has none
             */
            if (statement.iM() == null)
            {
                // Only these two statement kinds get the filler condition. Any other statement
                // without a condition is left unchanged.
                if ((statement is FilterCommand) || (statement is rVg))
                {
                    // WriteComparison writes this TrueLiteral as its stored text "true".
                    statement.nP(new TrueLiteral());
                }
            }

            /*
             * GoogleBigQuery demands field names in insert always be the same case as in table
             */
            if ((statement is Bko) || (statement is BzX))
            {
                // The mapper has to exist before generation starts. WriteSelectList (BzX),
                // BuildRowSql, BuildInsertSql (Bko) and BuildMergeSql call fieldMapper without
                // creating it.
                fieldMapper = new FieldPathMapper(GetTableSchema(statement.iu()));
            }

            // Generation runs only after the condition and mapper set-up above, so the overrides
            // below can see both.
            E(statement);
        }

        #region AGGREGATE_SUPPORT
        /// <summary>
        /// Ensure that an aggregate has valid JSON value
        /// </summary>
        /// <param name="arg"></param>
        private void ValidateJsonAggregate(string arg)
        {
            // The tokenizer is created on first use and then reused for every later aggregate
            // value.
            if (jsonTokenizer == null)
            {
                jsonTokenizer = new JsonTokenizer();
            }
            
            jsonTokenizer.h();
            jsonTokenizer.t(false);
            jsonTokenizer.k(false);
            // The trimmed text is what gets tokenized, and it is also the text quoted in the error
            // message.
            arg = arg.Trim();
            jsonTokenizer.e(arg);
            try
            {
                jsonTokenizer.q();
                jsonTokenizer.k();
            }
            catch (ClientException)
            {
                // Only ClientException is turned into a BigQueryException that names the value.
                // Any other exception from the tokenizer propagates unchanged.
                throw new BigQueryException("GoogleBigQuery", "Could not parse aggregate " + arg + " as JSON value");
            }
        }

        /// <summary>
        /// Change expression types to be compatible with GoogleBigQuery types
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private ConditionOperand CoerceLiteral(Literal arg)
        {
            LiteralData cur = arg.GetCall();
            // -99 matches none of the type branches below. With no column schema every flag also
            // stays false, so a non-logical value such as 42 falls through to the final
            // string-literal branch.
            int iDataType = -99;
            bool bool_ts = false;
            bool bool_repeated = false;
            bool bool_json = false;
            bool bool_interval = false;
            bool bool_range = false;
            if (currentColumn != null)
            {
                iDataType = currentColumn.U();
                // The column's other:timestamp property is read with a default of false. When
                // true, the datetime branch adds a zone offset to its format.
                bool_ts = StringUtils.Bv(currentColumn.iK("other:timestamp"), false);
                bool_repeated = StringUtils.BY(currentColumn.iK("other:mode"), "REPEATED");
                bool_json = StringUtils.BY(currentColumn.iK("other:dataType"), "JSON");
                bool_interval = StringUtils.BY(currentColumn.iK("other:dataType"), "INTERVAL");
                bool_range = StringUtils.BY(currentColumn.iK("other:dataType"), "RANGE");
            }
            // The branches are tried in order and the first match wins. The interval, range,
            // repeated and JSON flags are only consulted when the type code matched none of the
            // earlier branches.
            ConditionOperand bao = null;
            if (cur.D() == LiteralKind.LOGICAL_VALUE)
            {
                // Logical literals are returned as they are, before any column type check.
                // BuildMergeSql uses this kind for missing values, so those pass through
                // untouched.
                bao = arg;
            }
            else if ((iDataType == 11)
                || (iDataType == 12)
                || (iDataType == 10)
                || (iDataType == 14)
                || (iDataType == 8)
                || (iDataType == 15)
                || (iDataType == 7)
                || (iDataType == 21))
            {
                /*
                 * A number of type are compatible, so we don't need to do a type cast
                 */
                bao = new Literal(new LiteralData(LiteralKind.NUMBER_VALUE, cur.v("")));
            }
            else if (iDataType == 3)
            {
                // The value text is kept as is and only its kind changes to boolean.
                bao = new Literal(new LiteralData(LiteralKind.BOOLEAN_VALUE, cur.v("")));
            }
            else if (iDataType == 6)
            {
                /*
                 * datetime
                 */
                CacheableResult dt = CacheableResult.E(cur.v(""));
                // The format carries a six-digit fraction of seconds. A column flagged as a
                // timestamp adds the zzz offset, so its text also carries the UTC offset.
                string fmtDatetime = "yyyy-MM-dd HH:mm:ss.ffffff";
                if (bool_ts)
                {
                    fmtDatetime += "zzz";
                }
                bao = new Literal(new LiteralData(LiteralKind.TIMESTAMP_VALUE, dt.Rq(fmtDatetime)));
            }
            else if (iDataType == 5)
            {
                /*
                 * date to datetime
                 */
                CacheableResult dt = CacheableResult.E(cur.v(""));
                // Only the year-month-day part is kept, yet the literal still gets the timestamp
                // kind.
                bao = new Literal(new LiteralData(LiteralKind.TIMESTAMP_VALUE, dt.Rq("yyyy-MM-dd")));
            }
            else if (iDataType == 17)
            {
                // time
                TimeSpanValue dt = TimeSpanValue.O(cur.v(""));
                // The parsed time parts are combined with year, month and day set to 1, because
                // CacheableResult needs a full date to format the value.
                CacheableResult ih = new CacheableResult(1, 1, 1, dt.RP(), dt.Ra(), dt.RS(), dt.RK());
                bao = new Literal(new LiteralData(LiteralKind.TIMESTAMP_VALUE, ih.Rq("")));
            }
            else if (iDataType == 1)
            {
                /*
                 * bytes to string
                 */
                ExpressionList<ConditionOperand> from_base64 = new ExpressionList<ConditionOperand>();
                from_base64.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, cur.v(""))));
                // The result is a function call, not a Literal, so WriteStringLiteral writes it on
                // its non-literal path.
                bao = new Bar("FROM_BASE64", from_base64);
            }
            else if (bool_interval)
            {
                // INTERVAL
                ExpressionList<ConditionOperand> cast = new ExpressionList<ConditionOperand>();
                cast.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, cur.v(""))));
                // CAST receives two string literals: the value text and the type name INTERVAL.
                cast.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, "INTERVAL")));

                bao = new Bar("CAST", cast);
            }
            else if(bool_range)
            {
                // RANGE_{datetime|date|...}
                ExpressionList<ConditionOperand> cast = new ExpressionList<ConditionOperand>();
                // The range element type comes from the column's other:rangetype property,
                // prefixed with RANGE_.
                string range_type = "RANGE_" + currentColumn.iK("other:rangetype");
                // Only elements 0 and 1 are read, as the start and the end, and they are written
                // into a half-open bracket form "[start, end)".
                string[] ary_startend = BigQueryValueConverter.ParseRangeBounds(cur.v(""));

                // Get bounds
                cast.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, "[" + ary_startend[0] + ", " + ary_startend[1] + ")")));
                cast.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, range_type)));

                bao = new Bar("CAST", cast);
            }
            else if (bool_repeated)
            {
                string val = cur.v("");
                // An invalid value throws a BigQueryException here, which WriteStringLiteral's
                // outer catch stores. A valid value returns null, which tells WriteStringLiteral
                // to emit the raw text without quoting.
                ValidateJsonAggregate(val);
                bao = null;
            }
            else if (bool_json)
            {
                /*
                 * string to json
                 */
                ExpressionList<ConditionOperand> fromJson = new ExpressionList<ConditionOperand>();
                fromJson.Add(new Literal(new LiteralData(LiteralKind.STRING_VALUE, cur.v(""))));
                // JSON columns get their text wrapped in PARSE_JSON, which again takes the
                // non-literal path in WriteStringLiteral.
                bao = new Bar("PARSE_JSON", fromJson);
            }
            else
            {
                bao = new Literal(new LiteralData(LiteralKind.STRING_VALUE, cur.v("")));
            }
            return bao;
        }

        /// <summary>
        ///  convert a constant value expression into a SQL literal value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string WriteStringLiteral(Literal value)
        {
            // Coercion happens only when a target column is known and value.IsNull() returns true.
            // Every other literal goes straight to the base writer.
            if (currentColumn != null && value.IsNull())
            {
                try
                {
                    ConditionOperand bao = CoerceLiteral(value);
                    if (bao == null)
                    {
                        // A null from CoerceLiteral (REPEATED columns) means the original text is
                        // written verbatim and the base writer is bypassed.
                        return value.GetCall().v("");
                    }
                    else if (!(bao is Literal))
                    {
                        try
                        {
                            // currentColumn is cleared before the wrapped expression is written.
                            // Any literal argument inside it that comes back through this method
                            // therefore reaches the base writer without being coerced again.
                            currentColumn = null;
                            return bY(bao);
                        }
                        catch (BigQueryException ex)
                        {
                            // The error is stored and empty text is returned, so generation
                            // continues and ThrowPendingError reports the error later.
                            pendingError = ex;
                            return "";
                        }
                        catch (Exception ex)
                        {
                            // Exceptions of any other type are wrapped in a BigQueryException
                            // whose message comes from StringUtils.sA.
                            pendingError = new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
                            return "";
                        }
                    }
                    else
                    {
                        // The coerced literal replaces the input and is written by the base writer
                        // below.
                        value = (Literal)bao;
                    }
                }
                catch (BigQueryException ex)
                {
                    // A coercion failure keeps any error already stored, and the original
                    // uncoerced value is still written below.
                    if (pendingError == null)
                    {
                        pendingError = ex;
                    }
                }
            }
            // The column is reset so that the next literal is not coerced against this column's
            // schema.
            currentColumn = null;
            return base.WriteStringLiteral(value);
        }
        #endregion AGGREGATE_SUPPORT

        #region RESULT_INSERTION
        /// <summary>
        /// Build the values of a row in table field order
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        public override string BuildRowSql(ExpressionList<ColumnExpr> func)
        {
            // The schema is looked up by the lowercased name. A null result means no value in this
            // row is coerced.
            TableSchema app_schema = Schemas.X(cgr.iu().c().ToLower());
            IndentBuilder res = new IndentBuilder();

            // Values from the previous row are dropped. Any column this row does not supply is
            // written as NULL by WriteNestedValues.
            fieldMapper.ClearValues();

            using (Cursor2<ColumnExpr> cursor = func.O())
            {
                while (cursor.MoveNext())
                {
                    ColumnExpr c = cursor.Current;
                    ConditionOperand val = c.il();
                    // Only literal values get a column schema. Computed expressions are written
                    // with currentColumn null and are never coerced.
                    if ((app_schema != null) && (val is Literal))
                    {
                        currentColumn = app_schema.O(c.p());
                    }
                    else
                    {
                        currentColumn = null;
                    }

                    // The written text is stored against the column name rather than emitted right
                    // away, so the output order comes from the mapper and not from this row.
                    fieldMapper.SetValue(c.p(), bY(c.il()));
                }
            }
            // WriteNestedValues walks the root names recorded by the mapper's last
            // WriteColumnNames call. The column list therefore has to be written before the rows.
            fieldMapper.WriteNestedValues(res);
            return res.ToString();
        }

        /// <summary>
        ///  Write column names in table field order
        /// </summary>
        /// <param name="expressions"></param>
        /// <returns></returns>
        public override string WriteSelectList(ExpressionList<ColumnExpr> expressions)
        {
            // For BzX statements the mapper writes the column list. Nested fields collapse to
            // their root, so a.x and a.y produce a single `a`, and that order is recorded for
            // WriteNestedValues.
            if (cgr is BzX)
            {
                IndentBuilder res = new IndentBuilder();

                fieldMapper.WriteColumnNames(expressions, res);

                return res.ToString();
            }
            else
            {
                return base.WriteSelectList(expressions);
            }
        }

        /// <summary>
        /// Build the INSERT column list, using the table columns when none are given
        /// </summary>
        /// <param name="expressions"></param>
        /// <returns></returns>
        public override string BuildInsertSql(ExpressionList<ColumnExpr> expressions)
        {
            /* 
             * If the INSERT statement has no field values then construct the null array 
             * from table column values
             */
            if (expressions == null)
            {
                // A missing list is treated as empty, so the default-column path below runs.
                expressions = new ExpressionList<ColumnExpr>();
            }

            ParameterizedQuery insert = (ParameterizedQuery)cgr;
            // With no explicit columns, the column list is built from the table schema instead.
            if (expressions.t() == 0)
            {
                String query = cgr.iu().v();
                TableSchema app_schema = Schemas.X(query.ToLower());
                ExpressionList<ConditionOperand[]> dataset = insert.s();
                // Only the first value row is used to pair values with columns. An empty first row
                // is treated like no values at all.
                ConditionOperand[] nulls = (dataset.t() > 0 ? dataset.D(0) : null);

                if (nulls != null && nulls.Length == 0)
                {
                    nulls = null;
                }

                int expected_args = 0;

                /* add null entries, with correct column names */
                for (int c = 0; c < ((ItemList<ColumnRecord>)app_schema).r(); c++)
                {
                    String col_name = app_schema.h(c);
                    // Columns whose names start with _PARTITION are skipped and are not counted in
                    // expected_args.
                    if (!col_name.StartsWith("_PARTITION"))
                    {
                        expected_args++;

                        if (nulls == null)
                        {
                            // Without values, each schema column is added by name only.
                            expressions.Add(new ColumnRef(col_name));
                        }
                        else if (c < nulls.Length)
                        {
                            // Values are paired by schema index c. With columns [a, b, c] and a
                            // two-value row, a and b get values, expected_args reaches 3, and the
                            // check below throws "Expected 3 INSERT values but got 2".
                            expressions.Add(new ColumnRef(col_name, nulls[c]));
                        }
                    }
                }

                if (nulls != null && nulls.Length != expected_args)
                {
                    throw new BigQueryException("GoogleBigQuery", "Expected " + expected_args + " INSERT values but got " + nulls.Length);
                }
            }

            // For Bko statements the column list is written by the mapper, grouped by root field,
            // and that order is recorded for BuildRowSql. Other statements use the base writer.
            if (cgr is Bko)
            {
                IndentBuilder so_far = new IndentBuilder();
                fieldMapper.WriteColumnNames(expressions, so_far);
                return so_far.ToString();
            }
            else
            {
                return base.BuildInsertSql(expressions);
            }
        }

        public override string BuildUpdateSet(ExpressionList<ColumnExpr> assignments)
        {
            String tbl = null;
            TableSchema cur_schema = null;

            // cgr is cast to rVg when it is one and to BzX otherwise. Any other statement type
            // fails with an InvalidCastException at the cast.
            if (cgr is rVg)
            {
                rVg ss = (rVg)cgr;
                tbl = ss.iu().y();
                cur_schema = Schemas.X(ss.iu().c().ToLower());
            }
            else
            {
                BzX ss = (BzX)cgr;
                tbl = ss.iu().y();
                cur_schema = Schemas.X(ss.iu().c().ToLower());
            }

            IndentBuilder so_far = new IndentBuilder();

            int arg_index = 0;
            using (Cursor2<ColumnExpr> cursor = assignments.O())
            {
                while (cursor.MoveNext())
                {
                    ColumnExpr assign = cursor.Current;
                    // A comma goes before every assignment after the first.
                    if (arg_index > 0)
                    {
                        so_far.YH(", ");
                    }

                    ConditionOperand val = assign.il();
                    if (cur_schema != null)
                    {
                        // The column schema is set so that a literal right-hand side is coerced to
                        // the column's type when it is written.
                        currentColumn = cur_schema.O(assign.p());
                    }
                    // When the column name matches tbl (as compared by StringUtils.BY), the column
                    // is qualified with the backtick-quoted tbl, giving `tbl`.`col` = value.
                    if (StringUtils.BY(assign.p(), tbl))
                    {
                        so_far.YH("`");
                        so_far.YH(tbl);
                        so_far.YH("`.");
                    }
                    so_far.YH("`");
                    so_far.YH(assign.p());
                    so_far.YH("` = ");
                    if (val.IsNull())
                    {
                        // wrap in a new expression, so that it is returned as a literal
                        LiteralData cell = val.GetCall();
                        val = new Literal(cell);
                    }
                    so_far.YH(bY(val));

                    arg_index++;
                }
            }

            return so_far.ToString();
        }

        /// <summary>
        /// override UPDATE-SELECT handling and add IOData support
        /// </summary>
        /// <returns></returns>
        public override string BuildMergeSql()
        {
            Bko stmt = (Bko)cgr;
            // Rows are streamed only when a reader is set, its first Tj() call returns true and
            // stmt.X() is not null. Otherwise the base writer handles the statement.
            bool using_io = (dataReader != null) && dataReader.Tj() && (stmt.X() != null);

            if (using_io)
            {
                ExpressionList<ColumnExpr> asn = stmt.iH();
                ExpressionList<ColumnExpr> sel = stmt.X().iH();
                TableSchema cur_schema = Schemas.X(stmt.iu().c().ToLower());

                // The base builder is created on first use and reused after that.
                if (base.C == null)
                {
                    base.C = new IndentBuilder();
                }
                else
                {
                    base.C.m(0);
                }
                // bool_started puts ", " between row tuples but not before the first one.
                bool bool_started = false;

                do
                {
                    if (bool_started)
                    {
                        base.C.YH(", ");
                    }
                    bool_started = true;

                    fieldMapper.ClearValues();

                    int arg_index = 0;
                    // Assignment and select columns are paired by position, so sel must have at
                    // least as many entries as asn.
                    while (arg_index < asn.t())
                    {
                        ColumnExpr asn_col = asn.D(arg_index);
                        ColumnExpr sel_col = sel.D(arg_index);

                        // The select column's name is turned into the reader index used by every
                        // read below.
                        int sel_index = dataReader.Kx(sel_col.p());

                        Literal new_val;
                        try
                        {
                            currentColumn = cur_schema.O(asn_col.p());

                            String val_expr;
                            // Columns with type code 1 are read as text through
                            // BulkJobBase.ReadColumnText. Other columns take their text from Tw
                            // only when KZ(sel_index) is true, and are null otherwise.
                            if (currentColumn.U() == 1)
                            {
                                val_expr = BulkJobBase.ReadColumnText(dataReader, sel_index);
                            }
                            else if (dataReader.KZ(sel_index))
                            {
                                val_expr = dataReader.Tw(sel_index);
                            }
                            else
                            {
                                val_expr = null;
                            }

                            if (val_expr == null)
                            {
                                // A missing value becomes a logical literal with null text, which
                                // CoerceLiteral passes through unchanged.
                                new_val = new Literal(LiteralKind.LOGICAL_VALUE, (string)null);
                            }
                            else
                            {
                                // The text is wrapped as a numeric literal. It is then converted
                                // to the column's real type by WriteStringLiteral, because
                                // currentColumn is already set.
                                new_val = new Literal(LiteralKind.NUMERIC_VALUE, val_expr);
                            }
                        }
                        catch (BigQueryException)
                        {
                            // A BigQueryException while reading turns that single value into null
                            // instead of failing the row.
                            new_val = new Literal(LiteralKind.LOGICAL_VALUE, (string)null);
                        }

                        try
                        {
                            fieldMapper.SetValue(asn_col.p(), WriteStringLiteral(new_val));
                        }
                        catch (BigQueryException ex)
                        {
                            // On an error the message is stored and the rest of the rows are
                            // abandoned, with empty text returned.
                            pendingError = ex;
                            return "";
                        }

                        arg_index++;
                    }

                    try
                    {
                        // Each row becomes its own parenthesised tuple in mapper order, so two
                        // rows give "(...), (...)".
                        base.C.YH("(");
                        fieldMapper.WriteNestedValues(base.C);
                        base.C.YH(")");
                    }
                    catch (BigQueryException ex)
                    {
                        pendingError = ex;
                        return "";
                    }
                }
                while (dataReader.Tj());

                cgy.m(0);
            }

            // Both paths end in the base writer. On the streaming path the base builder already
            // holds the row tuples.
            return base.BuildMergeSql();
        }
        #endregion RESULT_INSERTION

        /// <summary>
        /// Generate the nested query text with a separate writer
        /// </summary>
        public override string BuildSubquery()
        {
            BkX ss = (BkX)cgr;

            try
            {
                // The nested statement is written by a separate BigQueryQueryWriter. It copies
                // this writer's state and has IsCreateView set, and its text then goes into cgy.
                BigQueryQueryWriter cmpl = new BigQueryQueryWriter(cgq);
                cmpl.CopyStateFrom(this);
                cmpl.IsCreateView = true;
                cmpl.E(ss.f());
                cgy.m(0);
                cgy.YH(cmpl.A());
            }
            catch (BigQueryException ex)
            {
                // Only the first error is kept. Either way the base writer is still called.
                if (pendingError == null)
                {
                    pendingError = ex;
                }
            }
            catch (Exception ex)
            {
                if (pendingError == null)
                {
                    pendingError = new BigQueryException("GoogleBigQuery", StringUtils.sA(ex), ex);
                }
            }

            return base.BuildSubquery();
        }

        #region ALTER
        /// <summary>
        /// Supports only a limited subset of ALTER
        /// </summary>
        /// <returns></returns>
        public override string BuildAlterTable()
        {
            QueryDefinition ss = (QueryDefinition)cgr;
            BQH action = ss.I();
            DatasetReference tbl = ss.iu();
            IndentBuilder alter = new IndentBuilder();

            alter.YH("ALTER TABLE ");

            // When ss.f() is true, IF EXISTS is added only for actions that SupportsIfExists
            // accepts. ADD COLUMN and DROP COLUMN throw instead.
            if (ss.f())
            {
                if (SupportsIfExists(ss, action))
                {
                    alter.YH(" IF EXISTS ");
                }
                else
                {
                    throw new BigQueryException("GoogleBigQuery", "ALTER TABLE IF EXISTS not supported with ADD COLUMN or DROP COLUMN");
                }
            }

            alter.YH(WriteTableName(tbl));

            switch (action.U())
            {
                // Each column becomes its own ADD COLUMN clause, separated by commas, for example
                // ADD COLUMN `a` TYPE, ADD COLUMN `b` TYPE.
                case Bee.AddColumn:
                    ExpressionList<ColumnDefinition> cols = action.f();

                    /* add/alter each column */
                    for (int colindex = 0; colindex < cols.t(); colindex++)
                    {
                        /* comma separate columns (does not work as expressed in BNF) */
                        if (colindex > 0)
                        {
                            alter.YH(",");
                        }

                        alter.YH(" ADD COLUMN ");

                        if (action.s())
                        {
                            alter.YH(" IF NOT EXISTS ");
                        }

                        ColumnDefinition col = cols.D(colindex);
                        ColumnTypeInfo res_type = BigQueryDialect.BuildColumnType(col);

                        alter.YH("`").YH(col.p).YH("` ");
                        WriteColumnType(res_type, alter);
                    }

                    break;
                // Each column becomes its own ALTER COLUMN ... SET DATA TYPE clause, with its type
                // built by BigQueryDialect.BuildColumnType.
                case Bee.AlterColumn:
                    cols = action.f();

                    /* add/alter each column */
                    for (int colindex = 0; colindex < cols.t(); colindex++)
                    {
                        /* comma separate columns (does not work as expressed in BNF) */
                        if (colindex > 0)
                        {
                            alter.YH(",");
                        }

                        alter.YH(" ALTER COLUMN ");

                        if (action.y())
                        {
                            alter.YH(" IF EXISTS ");
                        }

                        ColumnDefinition col = cols.D(colindex);
                        ColumnTypeInfo res_type = BigQueryDialect.BuildColumnType(col);

                        alter.YH("`").YH(col.p).YH("` ");
                        alter.YH(" SET DATA TYPE ");
                        WriteColumnType(res_type, alter);
                    }

                    break;
                // DROP COLUMN clauses carry only the column name and no type.
                case Bee.DropColumn:
                    cols = action.f();

                    /* drop each column */
                    for (int colindex = 0; colindex < cols.t(); colindex++)
                    {
                        /* comma separate columns (does not work as expressed in BNF) */
                        if (colindex > 0)
                        {
                            alter.YH(",");
                        }

                        alter.YH(" DROP COLUMN ");

                        if (action.y())
                        {
                            alter.YH(" IF EXISTS ");
                        }

                        ColumnDefinition col = cols.D(colindex);

                        alter.YH("`").YH(col.p).YH("` ");
                    }

                    break;
                // Rename needs a BeH action, which supplies the old and new column expressions.
                case Bee.RenameColumn:
                    ColumnExpr old = ((BeH)action).E();
                    ColumnExpr nw = ((BeH)action).O();

                    // ALTER TABLE ... RENAME COLUMN ...
                    alter.YH(" RENAME COLUMN ");
                    if (action.y())
                    {
                        alter.YH(" IF EXISTS ");
                    }

                    alter.YH("`").YH(old.p()).YH("`");
                    alter.YH(" TO ");
                    alter.YH("`").YH(nw.p()).YH("`");
                    break;
                case Bee.RenameTable:
                    Bet set = (Bet)action;
                    // A missing source project or dataset defaults to DefaultCatalog and
                    // DefaultSchema. A missing destination part then defaults to the source's
                    // value.
                    string srcProj = StringUtils.BP(tbl.G(), DefaultCatalog);
                    string srcDataset = StringUtils.BP(tbl.D(), DefaultSchema);

                    DatasetReference new_name = set.r();
                    string dstProj = StringUtils.BP(new_name.G(), srcProj);
                    string dstDataset = StringUtils.BP(new_name.D(), srcDataset);

                    // The rename fails only when both project names get past the bJ check and
                    // differ. The same rule applies to datasets below.
                    if (!(StringUtils.bJ(srcProj) || StringUtils.bJ(dstProj) || srcProj.Equals(dstProj)))
                    {
                        throw new BigQueryException("GoogleBigQuery", "BigQuery does not support renaming tables across projects");
                    }
                    if (!(StringUtils.bJ(srcDataset) || StringUtils.bJ(dstDataset) || srcDataset.Equals(dstDataset)))
                    {
                        throw new BigQueryException("GoogleBigQuery", "BigQuery does not support renaming tables across datasets");
                    }

                    // Only the new name's v() text is written after RENAME TO, without a project
                    // or dataset.
                    alter.YH(" RENAME TO `").YH(new_name.v()).YH("`");
                    break;
                default:
                    // Any action not handled above is rejected with an error that names it.
                    throw new BigQueryException("GoogleBigQuery", "Unsupported ALTER TABLE action: " + action.U());
            }

            return alter.ToString();
        }

        /// <summary>
        /// Write a BigQuery type with its size or precision
        /// </summary>
        /// <param name="res"></param>
        /// <param name="alter"></param>
        private void WriteColumnType(ColumnTypeInfo res, IndentBuilder alter)
        {
            // Size takes priority. When bJ does not flag it, Size is written alone in parentheses.
            // Only otherwise is Precision written, with Scale after a comma, so Precision 10 and
            // Scale 2 give NAME(10, 2).
            alter.YH(res.TypeName);
            if (!StringUtils.bJ(res.Size))
            {
                alter.YH("(").YH(res.Size).YH(")");
            }
            else if (!StringUtils.bJ(res.Precision))
            {
                alter.YH("(").YH(res.Precision);
                if (!StringUtils.bJ(res.Scale))
                {
                    alter.YH(", ").YH(res.Scale);
                }
                alter.YH(")");
            }
        }

        /// <summary>
        /// check if an ALTER TABLE is valid
        /// </summary>
        /// <param name="ss"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private bool SupportsIfExists(QueryDefinition ss, BQH action)
        {
            Bee act_num = action.U();
            // False is returned only for AddColumn and DropColumn. Every other action accepts IF
            // EXISTS.
            bool valid = (act_num != Bee.AddColumn) && (act_num != Bee.DropColumn);
            return valid;
        }
        #endregion

        /// <summary>
        /// Server-specific generation of expressions
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public override string WriteComparison(Condition expr)
        {
            if (expr is TrueLiteral)
            {
                // TrueLiteral is written as its stored text "true". Every other condition goes to
                // the base writer.
                return ((TrueLiteral)expr).Value;
            }
            else
            {
                return base.WriteComparison(expr);
            }
        }

        #region NESTED_TYPES
        /// <summary>
        /// TRUE literal condition
        /// </summary>
        internal sealed class TrueLiteral : Comparison
        {
            /// <summary>
            /// Stored value
            /// </summary>
            public string Value;

            /// <summary>
            /// constructor
            /// </summary>
            public TrueLiteral()
                : base(null, null, null)
            {
                // Value is always "true" when the object is created.
                Value = "true";
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            /// <returns></returns>
            public override bool IsNull()
            {
                // The overrides below return fixed values or do nothing: never null, no literal
                // data, no raw value, not an aggregate, and the visitor is ignored.
                return false;
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            /// <returns></returns>
            public override LiteralData GetCall()
            {
                return null;
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            /// <returns></returns>
            public override Object GetRawValue()
            {
                return null;
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            /// <returns></returns>
            public override bool IsAggregate()
            {
                return false;
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            public override void Resolve()
            {
            }

            /// <summary>
            /// placeholder override
            /// </summary>
            /// <param name="filter"></param>
            public override void Accept(ModelVisitor filter)
            {
            }
        }
        #endregion
    }
}
