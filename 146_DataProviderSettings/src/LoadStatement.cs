/*
 * Parses a load statement with an optional INTO table target and an optional WITH list of name =
 * expression options, keeping every option in the order read. Two options get extra handling
 * during parsing: OnModified must evaluate to APPEND or UPSERT, and Projection is text that is
 * parsed again into a list of column nodes. Clone duplicates the lists through their own Clone.
 */
namespace DataProviderSettings
{
    internal class LoadStatement : CommandBase
    {
        private string tableName = null;
        private ColumnList<OptionSetting> options = new ColumnList<OptionSetting>();

        private ColumnList<CommandNode> projection = new ColumnList<CommandNode>();

        private ColumnList<CacheColumn> cacheColumns = new ColumnList<CacheColumn>();

        public LoadStatement(ServiceContext context)
            : base(context)
        {
        }
        public LoadStatement(CommandParser parser, ServiceContext context)
            : base(context)
        {
            // The leading keyword is consumed without checking its text.
            parser.ReadToken();
            IFunctionNameSet token = null;
            token = parser.ReadToken();
            if (token.Is("INTO"))
            {
                // The table reference is read through the shared parser; only its table name is
                // kept.
                ClientInfo table = SqlParser.ParseTableIdentifier(parser, context);
                this.tableName = table.GetTableName();
                token = parser.ReadToken();
            }
            // A further token is read only after an INTO target, so WITH is recognized either
            // directly after the keyword or after the table.
            if (token.Is("WITH"))
            {
                // One more token after WITH is discarded without checking before option parsing
                // starts.
                parser.ReadToken();
                this.ParseOptions(this.options, parser);
            }
        }
        /// <summary>
        /// Reads name = expression pairs separated by commas until the next token is not a comma;
        /// that token is left unread for the caller.
        /// </summary>
        private void ParseOptions(ColumnList<OptionSetting> options, CommandParser parser)
        {
            string mode = null;
            while (true)
            {
                IFunctionNameSet name = parser.ReadToken();
                parser.Expect("=");
                EntityLink value = SqlParser.ParseExpression(parser, this);
                if (name.Text.Equals("OnModified"))
                {
                    // The option value is evaluated at parse time and its raw value cast to
                    // string, so a non-string value makes the cast throw; the comparison is
                    // case-sensitive, so 'append' is rejected.
                    mode = (string)value.GetValue().GetRaw();
                    if (!(mode.Equals("APPEND") || mode.Equals("UPSERT")))
                    {
                        throw parser.CreateError("Wrong value for OnModified: '" + mode + "'. Allowed values are UPSERT and APPEND");
                    }
                }
                // Every option is stored whatever its name, OnModified and Projection included.
                OptionSetting option = new OptionSetting(name.Text, value);
                options.Add(option);
                if (name.Text.Equals("Projection"))
                {
                    // The projection text is parsed into columns and replaces any earlier
                    // projection, so a second Projection option overrides the first.
                    this.SetProjection(this.ParseProjection((string)value.GetValue().GetRaw()));
                }
                IFunctionNameSet next = parser.PeekToken();
                if (next.Is(","))
                {
                    parser.ReadToken();
                    continue;
                }
                break;
            }
        }
        public void SetProjection(ColumnList<CommandNode> columns)
        {
            this.projection = columns;
        }
        public ColumnList<CommandNode> GetProjection()
        {
            ColumnList<CommandNode> result = this.projection;
            return result;
        }
        /// <summary>
        /// Each entry is three tokens: a name, a middle token that is skipped without checking, and
        /// a type; for the tokens a, :, int the result holds ColumnNode("a", "int"), and further
        /// entries follow after commas.
        /// </summary>
        private ColumnList<CommandNode> ParseProjection(string text)
        {
            // A fresh parser without context options is used for the projection text.
            CommandParser parser = new CommandParser(text);
            ColumnList<CommandNode> columns = new ColumnList<CommandNode>();
            while (true)
            {
                IFunctionNameSet name = parser.ReadToken();
                parser.ReadToken();
                IFunctionNameSet type = parser.ReadToken();
                columns.Add(new ColumnNode(name.Text, type.Text));
                IFunctionNameSet next = parser.PeekToken();
                if (next.Is(","))
                {
                    parser.ReadToken();
                    continue;
                }
                break;
            }
            ColumnList<CommandNode> result = columns;
            return result;
        }
        /// <summary>
        /// Returns the whole option list, not only the OnModified entries.
        /// </summary>
        public ColumnList<OptionSetting> GetOnModifiedRules()
        {
            ColumnList<OptionSetting> result = this.options;
            return result;
        }
        public string GetTableName()
        {
            string result = this.tableName;
            return result;
        }
        public string GetCommandName()
        {
            string result = "LOADFOLDER";
            return result;
        }

        public override void Accept(CommandVisitor visitor)
        {
        }
        /// <summary>
        /// Clone copies the base fields through CopyFrom and this statement's own fields directly.
        /// </summary>
        public override object Clone()
        {
            LoadStatement result = new LoadStatement(null);
            result.CopyFrom(this);
            result.tableName = this.tableName;
            result.options = (ColumnList<OptionSetting>)this.options.Clone();
            // Only the projection is null-checked, because SetProjection accepts any value
            // including null.
            result.projection = this.projection == null ? null : (ColumnList<CommandNode>)this.projection.Clone();
            result.cacheColumns = (ColumnList<CacheColumn>)this.cacheColumns.Clone();
            object copy = result;
            return copy;
        }
    }
}
