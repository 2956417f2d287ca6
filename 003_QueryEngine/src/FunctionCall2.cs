/*
 * Represents a function call with its argument expressions. Without an explicit alias, BuildName
 * derives the alias from the name and arguments and the call is not treated as renamed; an
 * explicit alias sets the renamed flag. The call is resolved when every non-null argument is, and
 * it evaluates through its column binding's store as a string.
 */
using System;

namespace QueryEngine
{
	internal sealed class FunctionCall2 : NamedExpression, IDescriptorWriter
	{
		private readonly ExpressionList<SqlExpression> arguments;
		private readonly bool renamed;

		public FunctionCall2(string name, ExpressionList<SqlExpression> arguments) : this(name, BuildName(name, arguments), arguments, false)
		{
		}

		public FunctionCall2(string name, string alias, ExpressionList<SqlExpression> arguments) : this(name, alias, arguments, true)
		{
		}

		private FunctionCall2(string name, string alias, ExpressionList<SqlExpression> arguments, bool renamed) : base(name, alias)
		{
			this.arguments = arguments;
			this.renamed = renamed;
		}

		public override bool Equals(string other)
		{
			bool result;
			bool flag = !MetadataHelper.Hs(other);
			if (flag)
			{
				result = StringUtil2.n(other, Name());
			}
			else
			{
				result = false;
			}
			return result;
		}

		public ExpressionList<SqlExpression> GetArguments()
		{
			ExpressionList<SqlExpression> value = arguments;
			return value;
		}

		/// <summary>
		/// Null arguments are skipped rather than counted as unresolved. The first unresolved
		/// argument ends the scan, and the enumerator is disposed in finally either way.
		/// </summary>
		public override bool IsResolved()
		{
			bool resolved = true;
			ListEnumerator<SqlExpression> enumerator = GetArguments().T();
			try
			{
				while (true)
				{
					bool flag = enumerator.MoveNext();
					if (!flag)
					{
						break;
					}
					SqlExpression current = enumerator.Current;
					flag = current != null && !current.IsResolved();
					if (flag)
					{
						resolved = false;
						break;
					}
				}
			}
			finally
			{
				bool flag = enumerator != null;
				if (flag)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			bool result = resolved;
			return result;
		}

		/// <summary>
		/// The store's Evaluate(null) result is turned into text by string concatenation and
		/// wrapped as a String DataValue. Without a binding or a store, the null DataValue is
		/// returned.
		/// </summary>
		public override DataValue Evaluate()
		{
			ColumnBinding binding = GetBinding();
			DataValue result;
			bool flag = binding != null && binding.column != null;
			if (flag)
			{
				IEntityStore column = binding.column;
				DataValue value = new DataValue(ParameterDirection2.String, "" + column.Evaluate(null));
				result = value;
			}
			else
			{
				result = DataValue.GetNullValue();
			}
			return result;
		}

		public override object Clone()
		{
			// Passing IsRenamed to the private constructor keeps the renamed flag; the arguments
			// are shared, not cloned.
			FunctionCall2 copy = new FunctionCall2(Name(), this.Alias(), GetArguments(), this.IsRenamed());
			copy.CopyFrom(this);
			FunctionCall2 result = copy;
			return result;
		}

		public override bool IsRenamed()
		{
			bool value = renamed;
			return value;
		}

		/// <summary>
		/// Joins the function name with one "_" segment per argument: nested calls recurse, other
		/// named expressions add their escaped name, and any other argument adds nothing. For
		/// example, COUNT(SUM(x)) with x named gives "COUNT_SUM_" plus EscapeName("x"). A null name
		/// gives an empty string.
		/// </summary>
		private static string BuildName(string name, ExpressionList<SqlExpression> arguments)
		{
			SqlBuilder builder = new SqlBuilder();
			bool flag = name != null;
			if (flag)
			{
				builder.eW(name);
				ListEnumerator<SqlExpression> enumerator = arguments.T();
				try
				{
					while (true)
					{
						bool flag2 = enumerator.MoveNext();
						if (!flag2)
						{
							break;
						}
						SqlExpression current = enumerator.Current;
						flag2 = current is FunctionCall2;
						if (flag2)
						{
							builder.eW("_" + BuildName(((FunctionCall2)current).Name(), ((FunctionCall2)current).GetArguments()));
						}
						else
						{
							flag2 = current is NamedExpression;
							if (flag2)
							{
								builder.eW("_" + EscapeName(((NamedExpression)current).Name()));
							}
						}
					}
				}
				finally
				{
					flag = enumerator != null;
					if (flag)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Builds the result one character at a time. A character is kept when MetadataHelper.Ha
		/// accepts it or when QT accepts the text built so far; otherwise it is replaced by HU of
		/// its character code.
		/// </summary>
		private static string EscapeName(string value)
		{
			string text = "";
			int i = 0;
			while (i < value.Length)
			{
				bool flag = MetadataHelper.Ha(value[i]) || MetadataHelper.QT(text);
				if (flag)
				{
					text += value[i];
				}
				else
				{
					text += MetadataHelper.HU((int)value[i]);
				}
				i++;
			}
			string result = text;
			return result;
		}
	}
}
