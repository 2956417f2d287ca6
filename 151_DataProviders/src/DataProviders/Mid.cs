/*
 * Describes a query item: a name, an alias, schema and table parts, and optional arguments, a
 * parent Mid, a nested QueryNode source, a JoinClause, a window and an ordering. The constructor
 * is private, so every Mid is made through Builder, NestedQueryBuilder or NestedJoinBuilder. Build
 * fills in the parts array and a default alias, and the constructor then copies each builder
 * field; every field except position is readonly. GetObject makes a new Mid by passing copies of
 * its nested parts back through a Builder. The render methods turn the parts, or the bare name,
 * into delimited text, and GetRoot follows parent and source links.
 */
using System;
namespace DataProviders
{
	public sealed class Mid : IVisitorAccept, IObjectHolder
    {
        private readonly string schema;
        private readonly string table;
        private readonly string name;
        private readonly string alias;
        private readonly JoinNode arguments;
        private readonly Mid parent;
        private readonly QueryNode source;
        private readonly JoinClause joinSpec;
        private readonly TableSource window;
        private readonly ColumnGroup ordering;
        /// <summary>
        /// After Build, entries 0 to 2 hold schema, table and name. A longer array given through
        /// WithParts keeps its extra entries, and RenderDelimited places those separately.
        /// </summary>
        private readonly string[] parts;
        /// <summary>
        /// Taken from the builder, where it defaults to -1, and carried over by Builder(Mid).
        /// GetObject never calls WithPosition, so a copy made there has position -1.
        /// </summary>
        private int position;
        /// <summary>
        /// Only Build calls this, after it has filled parts and the alias default, so parts is
        /// never null on a built Mid.
        /// </summary>
        private Mid(Mid.Builder builder)
        {
            this.parts = builder.parts;
            this.schema = builder.schema;
            this.table = builder.table;
            this.name = builder.fallbackName;
            this.alias = builder.alias;
            this.joinSpec = builder.joinSpec;
            this.arguments = builder.arguments;
            this.parent = builder.parent;
            this.source = builder.source;
            this.window = builder.window;
            this.ordering = builder.ordering;
            this.position = builder.position;
        }
        /// <summary>
        /// The item gets UnnamedMarker as its name and the argument as its alias; a null argument
        /// leaves the alias as the marker.
        /// </summary>
        public static Mid Parse(string alias)
        {
            Mid result = new Mid.Builder(Mid.UnnamedMarker).WithAlias(alias).Build();
            return result;
        }
        /// <summary>
        /// Copies by rebuilding. Arguments are copied through Mk, the parent through a recursive
        /// GetObject, and the source through Clone. joinSpec, window and ordering are passed as the
        /// same references, so the copy shares those objects with this item. Schema and table are
        /// not passed, so Build takes its parts branch and derives them from the copied parts
        /// through KeywordValidator.QF.
        /// </summary>
        public object GetObject()
        {
            object result = new Mid.Builder(this.name).WithParts(this.parts).WithAlias(this.alias).WithArguments(this.arguments != null ? (JoinNode)this.arguments.Mk() : null).WithParent(this.parent != null ? (Mid)this.parent.GetObject() : null).WithSource(this.source != null ? (QueryNode)this.source.Clone() : null).WithJoinSpec(this.joinSpec).WithWindow(this.window).WithOrdering(this.ordering).Build();
            return result;
        }
        /// <summary>
        /// Returns the schema field, which Build set from the schema argument or merged with
        /// parts[0].
        /// </summary>
        public string GetRawText()
        {
            string result = this.schema;
            return result;
        }
        /// <summary>
        /// Returns the table field, set the same way from the table argument and parts[1].
        /// </summary>
        public string GetAliasName()
        {
            string result = this.table;
            return result;
        }
        /// <summary>
        /// Returns the name field, which is the builder's fallbackName.
        /// </summary>
        public string GetTableName()
        {
            string result = this.name;
            return result;
        }
        /// <summary>
        /// Returns the alias field, which Build sets to the name when no alias was given.
        /// QueryScope.FindInChain treats a match on this value as its preferred hit.
        /// </summary>
        public string GetSchemaName()
        {
            string result = this.alias;
            return result;
        }
        public JoinNode GetArguments()
        {
            JoinNode result = this.arguments;
            return result;
        }
        public Mid GetParent()
        {
            Mid result = this.parent;
            return result;
        }
        public QueryNode GetSource()
        {
            QueryNode result = this.source;
            return result;
        }
        public JoinClause GetJoinSpec()
        {
            JoinClause result = this.joinSpec;
            return result;
        }
        /// <summary>
        /// Passing '\0' makes RenderDelimited and RenderName add no delimiters, so an item made by
        /// ForName("orders") renders as orders.
        /// </summary>
        public string Render()
        {
            string result = this.RenderQuoted('\0');
            return result;
        }
        /// <summary>
        /// Uses the same character on both sides. RenderQuoted('"') on an item made by
        /// ForName("orders") gives orders wrapped in double quotes.
        /// </summary>
        public string RenderQuoted(char quote)
        {
            string result = this.RenderDelimited(quote, quote);
            return result;
        }
        public string RenderDelimited(char open, char close)
        {
            // The qualified path runs only when schema or table is set. An item with only a name
            // goes to RenderName, and any extra parts are ignored.
            if (this.schema != null || this.table != null)
            {
                ItemList<string> rendered = new ItemList<string>();
                for (int index = 0; index < this.parts.Length; index++)
                {
                    // Parts for which KeywordValidator.uh returns true are left out of the result,
                    // delimiters and all.
                    if (!KeywordValidator.uh(this.parts[index]))
                    {
                        SqlStringBuilder builder = new SqlStringBuilder();
                        if (open != '\0')
                        {
                            builder.SL(open);
                        }
                        builder.SL(this.parts[index]);
                        if (close != '\0')
                        {
                            builder.SL(close);
                        }
                        // The first three parts are added in order. A part at index 3 or above is
                        // passed to InsertItem at index − 3, so for parts [s, t, n, x], x goes to
                        // InsertItem at 0 after s, t and n have been added.
                        if (index < 3)
                        {
                            rendered.Add(builder.ToString());
                        }
                        else
                        {
                            rendered.InsertItem(index - 3, builder.ToString());
                        }
                    }
                }
                // The delimited pieces are passed with "." to KeywordValidator.Yk, whose result is
                // returned.
                return KeywordValidator.Yk(".", rendered);
            }
            return this.RenderName(open, close);
        }
        /// <summary>
        /// Delimiters are added only when open is set; a close character given on its own has no
        /// effect here.
        /// </summary>
        private string RenderName(char open, char close)
        {
            if (open != '\0')
            {
                return (open) + (this.name) + (close);
            }
            return this.name;
        }
        /// <summary>
        /// Starts from the name field and switches to the alias only when ConditionUtil.U returns
        /// false for the name and an alias exists. Build copies the name into a missing alias, so
        /// the alias is null only when the name was null too.
        /// </summary>
        public string GetDisplayName()
        {
            string displayName = this.GetTableName();
            if (!ConditionUtil.U(displayName))
            {
                if (this.alias != null)
                {
                    displayName = this.alias;
                }
            }
            return displayName;
        }
        public string[] GetParts()
        {
            string[] result = this.parts;
            return result;
        }
        /// <summary>
        /// Parent links are followed before the source. For a NestedJoinBuilder item the root is
        /// that of its left item. For a NestedQueryBuilder item it is the root of the query's
        /// primary item, or the item itself when GetPrimaryItem returns null.
        /// </summary>
        public Mid GetRoot()
        {
            Mid primary;
            if (this.parent != null)
            {
                Mid root = this.parent.GetRoot();
                return root;
            }
            if (this.source != null)
            {
                primary = this.source.GetPrimaryItem();
                if (primary != null)
                {
                    Mid root = primary.GetRoot();
                    return root;
                }
            }
            return this;
        }
        public TableSource GetWindow()
        {
            TableSource result = this.window;
            return result;
        }
        public ColumnGroup GetOrdering()
        {
            ColumnGroup result = this.ordering;
            return result;
        }
        /// <summary>
        /// Hands only this item to the visitor; its parent, source and arguments are not visited
        /// from here.
        /// </summary>
        public void Accept(IVisitorSink visitor)
        {
            visitor.VisitMid(this);
        }
        public bool HasSource()
        {
            bool result = this.source != null;
            return result;
        }
        public bool HasParent()
        {
            bool result = this.parent != null;
            return result;
        }
        public bool HasJoinSpec()
        {
            bool result = this.joinSpec != null;
            return result;
        }
        /// <summary>
        /// True only when there is no source, no parent and no arguments; window, ordering and
        /// joinSpec do not count.
        /// </summary>
        public bool IsSimple()
        {
            bool result = !this.HasSource() && !this.HasParent() && !this.HasArguments();
            return result;
        }
        /// <summary>
        /// Items made by Parse carry UnnamedMarker as their name, and this compares the name with
        /// it through KeywordValidator.Qn.
        /// </summary>
        public bool IsPlain()
        {
            bool result = KeywordValidator.Qn(this.name, Mid.UnnamedMarker);
            return result;
        }
        public bool HasArguments()
        {
            bool result = this.GetArguments() != null;
            return result;
        }
        public bool HasWindow()
        {
            bool result = this.window != null;
            return result;
        }
        /// <summary>
        /// Compares name and alias with ordinal string.Equals, so case differences count.
        /// ForName("orders").WithAlias("o") gives true, and so does a null name with a set alias.
        /// ForName("orders") alone gives false, because Build copied the name into the alias.
        /// </summary>
        public bool IsRenamed()
        {
            bool result = this.GetTableName() == null && this.GetSchemaName() != null;
            result = result || (this.GetTableName() != null && this.GetSchemaName() != null && !this.GetTableName().Equals(this.GetSchemaName()));
            return result;
        }
        /// <summary>
        /// ForName, ForClone and ForQualified each return a new Builder; nothing is built until
        /// Build is called.
        /// </summary>
        public static Mid.Builder ForName(string name)
        {
            Mid.Builder result = new Mid.Builder(name);
            return result;
        }
        /// <summary>
        /// The builder starts with all of original's fields, including position and the same parts
        /// array reference.
        /// </summary>
        public static Mid.Builder ForClone(Mid original)
        {
            Mid.Builder result = new Mid.Builder(original);
            return result;
        }
        public static Mid.Builder ForQualified(string schema, string table, string name)
        {
            Mid.Builder result = new Mid.Builder(schema, table, name);
            return result;
        }
        public static Mid.NestedQueryBuilder ForNestedQuery(QueryNode source)
        {
            Mid.NestedQueryBuilder result = new Mid.NestedQueryBuilder(source);
            return result;
        }
        public static Mid.NestedJoinBuilder ForJoin(Mid left)
        {
            Mid.NestedJoinBuilder result = new Mid.NestedJoinBuilder(left);
            return result;
        }
        /// <summary>
        /// Name given to items made by Parse; IsPlain compares against it.
        /// </summary>
        private static readonly string UnnamedMarker = "____";
        /// <summary>
        /// Collects the values for one Mid. Each With method stores its argument and returns this
        /// builder, so calls can be chained before Build.
        /// </summary>
        public sealed class Builder
        {
            internal readonly string fallbackName;
            internal string alias;
            internal JoinClause joinSpec;
            internal string schema;
            internal string table;
            internal JoinNode arguments;
            internal Mid parent;
            internal QueryNode source;
            internal TableSource window;
            internal ColumnGroup ordering;
            internal string[] parts;
            internal int position;
            /// <summary>
            /// Only the name is set and position is -1, so Build makes parts [null, null, name].
            /// </summary>
            public Builder(string name)
            {
                this.alias = null;
                this.joinSpec = null;
                this.schema = null;
                this.table = null;
                this.arguments = null;
                this.parent = null;
                this.source = null;
                this.window = null;
                this.ordering = null;
                this.parts = null;
                this.position = -1;
                this.fallbackName = name;
            }
            /// <summary>
            /// Sets schema and table as well. parts stays null, so Build puts them at indexes 0 and
            /// 1 with the name at index 2.
            /// </summary>
            public Builder(string schema, string table, string name)
            {
                this.alias = null;
                this.joinSpec = null;
                this.schema = null;
                this.table = null;
                this.arguments = null;
                this.parent = null;
                this.source = null;
                this.window = null;
                this.ordering = null;
                this.parts = null;
                this.position = -1;
                this.schema = schema;
                this.table = table;
                this.fallbackName = name;
            }
            /// <summary>
            /// Starts from every field of original, including its position. A With call made
            /// afterwards replaces just that one value.
            /// </summary>
            public Builder(Mid original)
            {
                this.alias = null;
                this.joinSpec = null;
                this.schema = null;
                this.table = null;
                this.arguments = null;
                this.parent = null;
                this.source = null;
                this.window = null;
                this.ordering = null;
                this.parts = null;
                this.position = -1;
                this.fallbackName = original.GetTableName();
                this.alias = original.GetSchemaName();
                this.joinSpec = original.GetJoinSpec();
                this.schema = original.GetRawText();
                this.table = original.GetAliasName();
                this.arguments = original.GetArguments();
                this.parent = original.GetParent();
                this.source = original.GetSource();
                this.window = original.GetWindow();
                this.ordering = original.GetOrdering();
                this.parts = original.GetParts();
                this.position = original.position;
            }
            public Mid.Builder WithAlias(string value)
            {
                this.alias = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithJoinSpec(JoinClause value)
            {
                this.joinSpec = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithSchema(string value)
            {
                this.schema = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithTable(string value)
            {
                this.table = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithArguments(JoinNode value)
            {
                this.arguments = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithParent(Mid value)
            {
                this.parent = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithSource(QueryNode value)
            {
                this.source = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithWindow(TableSource value)
            {
                this.window = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithOrdering(ColumnGroup value)
            {
                this.ordering = value;
                Mid.Builder result = this;
                return result;
            }
            /// <summary>
            /// When set, Build merges schema and table with this array through KeywordValidator.QF
            /// instead of building the array from them.
            /// </summary>
            public Mid.Builder WithParts(string[] value)
            {
                this.parts = value;
                Mid.Builder result = this;
                return result;
            }
            public Mid.Builder WithPosition(int value)
            {
                this.position = value;
                Mid.Builder result = this;
                return result;
            }
            /// <summary>
            /// Without explicit parts, the schema, table and name become parts 0 to 2; with parts,
            /// values are merged through KeywordValidator.QF and written into a copy of the array,
            /// so the Mid it came from keeps its own parts.
            /// </summary>
            public Mid Build()
            {
                Mid result;
                // Build writes its results back into this builder. A second Build on the same
                // builder therefore finds parts set and takes the merge branch.
                if (this.parts == null)
                {
                    string[] defaults = new string[3];
                    defaults[0] = this.schema;
                    defaults[1] = this.table;
                    defaults[2] = this.fallbackName;
                    this.parts = defaults;
                }
                else
                {
                    this.parts = (string[])this.parts.Clone();
                    this.schema = KeywordValidator.QF(this.schema, this.parts[0]);
                    this.parts[0] = this.schema;
                    this.table = KeywordValidator.QF(this.table, this.parts[1]);
                    this.parts[1] = this.table;
                    this.parts[2] = this.fallbackName;
                }
                // A missing alias falls back to the name. ForName("orders").Build() has alias
                // "orders", and a NestedQueryBuilder without WithAlias gives alias "NESTED_QUERY".
                if (this.alias == null)
                {
                    this.alias = this.fallbackName;
                }
                result = new Mid(this);
                return result;
            }
        }
        /// <summary>
        /// Makes a Mid named NESTED_QUERY that has the given QueryNode as its source, so HasSource
        /// is true and GetRoot descends into that query.
        /// </summary>
        public sealed class NestedQueryBuilder
        {
            internal readonly QueryNode source;
            internal string alias;
            public NestedQueryBuilder(QueryNode source)
            {
                this.alias = null;
                this.source = source;
            }
            public Mid.NestedQueryBuilder WithAlias(string value)
            {
                this.alias = value;
                Mid.NestedQueryBuilder result = this;
                return result;
            }
            public Mid Build()
            {
                Mid result = new Mid.Builder("NESTED_QUERY").WithAlias(this.alias).WithSource(this.source).Build();
                return result;
            }
        }
        /// <summary>
        /// Makes a Mid named NESTED_JOIN with the given left item as its parent, so HasParent is
        /// true and GetRoot resolves through left.
        /// </summary>
        public sealed class NestedJoinBuilder
        {
            internal readonly Mid left;
            internal string alias;
            public NestedJoinBuilder(Mid left)
            {
                this.alias = null;
                this.left = left;
            }
            public Mid.NestedJoinBuilder WithAlias(string value)
            {
                this.alias = value;
                Mid.NestedJoinBuilder result = this;
                return result;
            }
            public Mid Build()
            {
                Mid result = new Mid.Builder("NESTED_JOIN").WithAlias(this.alias).WithParent(this.left).Build();
                return result;
            }
        }
    }
}
