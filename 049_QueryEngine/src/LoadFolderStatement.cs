/*
 * Parses a LOADFOLDER statement with an optional INTO target table and an optional WITH list of
 * name = value options. Options are stored in order as NamedElement items. A Projection option is
 * also parsed into a column list, and SetProjection then replaces the raw option with one rebuilt
 * from that list. OnModified values are checked, and four option names are rejected outright.
 * CopyFrom clones options, projection and column definitions, keeping nulls as null.
 */
using System;

namespace QueryEngine
{
	internal class LoadFolderStatement : IQueryNode
	{
		public LoadFolderStatement(SqlDialect2 dialect)	: base(dialect)
		{
		}

		public ColumnList<NamedElement> GetOptions2()
		{
			return this.options;
		}

		public string GetKeyword()
		{
			string result = "LOADFOLDER";
			return result;
		}

		public override void Accept(IVisitor visitor)
		{
		}

		public LoadFolderStatement(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			// Skips the leading keyword. The next token decides whether INTO follows, and after
			// that whether WITH follows; with neither, nothing more is read.
			reader.ReadToken();
			SqlToken token = null;
			token = reader.ReadToken();
			if (token.TextEquals("INTO"))
			{
				this.table = NodeParser.ParseTargetTable(reader, dialect);
				this.schema = this.table.GetColumnName();
				token = reader.ReadToken();
			}
			if (token.TextEquals("WITH"))
			{
				// Discards one more token after WITH before the options are read.
				reader.ReadToken();
				this.ParseOptions(this.options, reader);
			}
		}

		private void ParseOptions(ColumnList<NamedElement> target, TokenReader reader)
		{
			string text = null;
			for (;;)
			{
				SqlToken token = reader.ReadToken();
				reader.Prepend("=");
				ExpressionBase value = NodeParser.ParseExpression(reader, this);
				if (token.text.Equals("OnModified"))
				{
					// OnModified must be exactly APPEND or UPSERT, compared case-sensitively; any
					// other value raises an error that names it.
					text = (string)value.GetToken().GetRawValue();
					if (!text.Equals("APPEND") && !text.Equals("UPSERT"))
					{
						throw reader.CreateError("Wrong value for OnModified: '" + text + "'. Allowed values are UPSERT and APPEND");
					}
				}
				NamedElement item = new NamedElement(token.text, value);
				target.Add(item);
				// The Projection element was just added. SetProjection removes it right away and,
				// if the parsed list is not empty, appends a formatted replacement at the end.
				if (token.text.Equals("Projection"))
				{
					this.SetProjection(this.ParseProjection((string)value.GetToken().GetRawValue()));
				}
				// These options are added to the list first, then the exception ends parsing.
				if (token.text.Equals("OnSuccess") || token.text.Equals("OnError") || token.text.Equals("OnSuccessFolder") || token.text.Equals("OnErrorFolder"))
				{
					throw ErrorFactory2.CreateException("", "Option " + token.text + " not supported yet.", new object[]
					{
						""
					});
				}
				if (!reader.PeekToken().TextEquals(","))
				{
					break;
				}
				reader.ReadToken();
			}
		}

		/// <summary>
		/// Removes only the first option named Projection, ignoring case. It then adds a new one
		/// only for a non-empty projection, so a null or empty projection just removes the option.
		/// </summary>
		public void SetProjection(ColumnList<ColumnBase> projection)
		{
			this.projection = projection;
			for (int i = 0; i < this.options.GetCount(); i++)
			{
				NamedElement option = this.options.GetItemAt(i);
				if (StringUtil.EqualsIgnoreCase(option.GetName(), "Projection"))
				{
					this.options.Remove(option);
					break;
				}
			}
			if (projection != null && projection.GetCount() > 0)
			{
				ColumnRef columnRef = new ColumnRef(ValueKind2.String, FormulaPrinter.GetDefaultDialect().FormatColumns(projection));
				NamedElement item = new NamedElement("Projection", columnRef);
				this.options.Add(item);
			}
		}

		/// <summary>
		/// Reads groups of three tokens (name, a skipped middle token, alias) separated by commas.
		/// Example: 'a AS x, b AS y' yields two columns, a with alias x and b with alias y.
		/// </summary>
		private ColumnList<ColumnBase> ParseProjection(string text)
		{
			TokenReader reader = new TokenReader(text);
			ColumnList<ColumnBase> result = new ColumnList<ColumnBase>();
			SqlToken name = null;
			SqlToken alias;
			for (;;)
			{
				name = reader.ReadToken();
				reader.ReadToken();
				alias = reader.ReadToken();
				result.Add(new ResultColumn(name.text, alias.text));
				alias = reader.PeekToken();
				if (!alias.TextEquals(","))
				{
					break;
				}
				reader.ReadToken();
			}
			return result;
		}

		public override object GetValue()
		{
			object obj = new LoadFolderStatement(null);
			((LoadFolderStatement)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			LoadFolderStatement statement = (LoadFolderStatement)other;
			this.columnDefinitions = ((statement.columnDefinitions == null) ? null : ((ColumnList<ColumnDefinition2>)statement.columnDefinitions.GetValue()));
			this.projection = ((statement.projection == null) ? null : ((ColumnList<ColumnBase>)statement.projection.GetValue()));
			this.options = ((statement.options == null) ? null : ((ColumnList<NamedElement>)statement.options.GetValue()));
		}

		private ColumnList<NamedElement> options = new ColumnList<NamedElement>();

		private ColumnList<ColumnBase> projection = new ColumnList<ColumnBase>();

		private ColumnList<ColumnDefinition2> columnDefinitions = new ColumnList<ColumnDefinition2>();
	}
}
