namespace QueryRewriting
{
	/// 
	/// This primitive represents either a variable (exec procedure input
	/// parameter) or a value (exec procedure input parameter).
	/// 
	class NamedExpression : NamedReference, INamedExpression
	{
		protected readonly MappingSpec owner;
		private readonly SchemaNode value;
		private readonly string label;

		/// <summary> 
		/// Construct a symbol with no alias.
		/// 
		/// @param name the name of the symbol to construct
		/// </summary>
		public NamedExpression(string name) : this(null, name, name, null, false)
		{
		}

		/// <summary> 
		/// Construct a symbol with an alias.
		/// 
		/// @param name the name of the symbol to construct
		/// </summary>
		public NamedExpression(string name, string alias) : this(null, name, alias, null, true)
		{
		}

		/// <summary> Construct a symbol with a known value.</summary>
		public NamedExpression(string name, SchemaNode value) : this(null, name, name, value, false)
		{
		}

		/// <summary> Construct a symbol with a known value and alias.</summary>
		public NamedExpression(string name, string alias, SchemaNode value) : this(null, name, alias, value, true)
		{
		}

		/// <summary> Construct a symbol of a table.</summary>
		public NamedExpression(MappingSpec table, string name) : this(table, name, name, null, false)
		{
		}

		/// <summary> Construct a symbol of a table with an alias.</summary>
		public NamedExpression(MappingSpec table, string name, string alias) : this(table, name, alias, null, true)
		{
		}

		/// <summary> Construct a symbol with a known value and alias.</summary>
		public NamedExpression(MappingSpec table, string name, string alias, SchemaNode value) : this(table, name, alias, value, true)
		{
		}

		/// <summary> Construct a symbol with a known value.</summary>
		public NamedExpression(MappingSpec table, string name, SchemaNode value) : this(table, name, name, value, false)
		{
		}

		/// <summary> Construct a symbol with a known value and alias.</summary>
		public NamedExpression(MappingSpec table, string name, string alias, SchemaNode value, bool hasAlias) : this(table, name, alias, value, hasAlias, null)
		{
		}

		/// <summary> Construct a symbol with a known value, alias and label.</summary>
		public NamedExpression(MappingSpec table, string name, string alias, SchemaNode value, bool hasAlias, string label) : base(name, alias, hasAlias)
		{
			 // owner may be null when the symbol refers to an expression rather than a table
			 // column.
			 this.owner = table;
			 this.value = value;
			 this.label = label;
		}

		public override SchemaNode GetReferencedNode()
		{
			return value;
		}

		public override bool IsComputed()
		{
			return QueryParser.B(value);
		}

		/// <summary>
		/// True only when a value exists and its type is UNKNOWN; any exception while reading it
		/// gives false.
		/// </summary>
		public override bool AllowsNull()
		{
			// shortcut to test if we're an unvalued parameter.
			SchemaNode value;
			try
			{
				value = GetReferencedNode();
				if (value != null)
				{
					return (LiteralKind.UNKNOWN == value.GetSqlValue().r());
				}
			}
			catch (System.Exception)
			{
				// Ignored
			}
			return false;
		}

		public override object Clone()
		{
			// The label is not passed on, so clones have a null label, and the value is shared.
			NamedExpression copy = new NamedExpression(owner, GetName(), GetAlias(), value, IsDelimited());
			copy.CopyNodeFrom(this);
			return copy;
		}

		public override bool Equals(string str)
		{
			// Null or empty input never matches.
			return !StringUtil.uu(str) && StringSlice.F(str, GetName());
		}

		public override bool HasValue()
		{
			return false;
		}

		public override LiteralValue GetSqlValue()
		{
			return LiteralValue.k();
		}

		/// <summary>
		/// Gets the table associated with the symbol.  The table instance
		/// may be null if this symbol references an expression.
		/// </summary>
		public override MappingSpec GetOwner()
		{
			return owner;
		}

		public string GetAlias2()
		{
			return label;
		}

	}

}
