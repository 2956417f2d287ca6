/*
 * Represents a routine call in the parse tree: a name, argument nodes and an optional column
 * source. When no alias is given, BuildRoutineName derives one from the name and a description of
 * each argument, and the reference is marked not delimited. The new GetName hides the inherited
 * string accessor and returns the column source, so code wanting the routine's name casts to
 * NamedReference first.
 */
namespace QueryRewriting {
	using System;
	public class RoutineReference : NamedReference, INamedExpression {
		private readonly ColumnCollection<SchemaNode> arguments;
		private readonly ColumnSource2 source;

		public RoutineReference(string name, ColumnCollection<SchemaNode> arguments) : this(name, RoutineReference.BuildRoutineName(name, arguments), arguments, false, null) {
		}

		public RoutineReference(string name, ColumnCollection<SchemaNode> arguments, ColumnSource2 source) : this(name, RoutineReference.BuildRoutineName(name, arguments), arguments, false, source) {
		}

		/// <summary>
		/// Overloads that take an explicit alias mark the reference as delimited.
		/// </summary>
		public RoutineReference(string name, string alias, ColumnCollection<SchemaNode> arguments) : this(name, alias, arguments, true, null) {
		}

		public RoutineReference(string name, string alias, ColumnCollection<SchemaNode> arguments, ColumnSource2 source) : this(name, alias, arguments, true, source) {
		}

		public RoutineReference(string name, string alias, ColumnCollection<SchemaNode> arguments, bool delimited, ColumnSource2 source) : base(name, alias, delimited) {
			this.arguments = arguments;
			this.source = source;
		}

		/// <summary>
		/// A null or empty value never matches; otherwise StringSlice.Matches compares it with the
		/// routine name.
		/// </summary>
		public override bool Equals(string value) {
			bool result;
			if (!StringUtil.IsNullOrEmpty(value)) {
				result = StringSlice.Matches(value, ((NamedReference)this).GetName());
			} else {
				result = false;
			}
			return result;
		}

		public ColumnCollection<SchemaNode> GetArguments() {
			ColumnCollection<SchemaNode> result = this.arguments;
			return result;
		}

		public new ColumnSource2 GetName() {
			ColumnSource2 result = this.source;
			return result;
		}

		public override bool HasValue() {
			bool result = false;
			return result;
		}

		public override LiteralValue GetSqlValue() {
			LiteralValue result = null;
			return result;
		}

		public override object Clone() {
			RoutineReference copy = new RoutineReference(((NamedReference)this).GetName(), this.GetAlias(), this.GetArguments(), this.IsDelimited(), this.source);
			copy.CopyNodeFrom(this);
			return copy;
		}

		/// <summary>
		/// Returns the text before the last dot, or null when the name is empty or has no dot;
		/// "s.f" gives "s".
		/// </summary>
		public string GetSchemaName() {
			string name = ((NamedReference)this).GetName();
			string result = null;
			if (!StringUtil.IsNullOrEmpty(name)) {
				int index = name.LastIndexOf(".");
				if (index > -1) {
					result = StringSlice.Substring(name, 0, index);
				}
			}
			return result;
		}

		public bool IsFunction() {
			string name = ((NamedReference)this).GetName();
			bool result = name.StartsWith("fn ");
			return result;
		}

		/// <summary>
		/// Replaces dots in the name with underscores, then appends "_" and each non-empty argument
		/// description. RowMatch arguments are described only when the routine is named EXPR or
		/// FORMAT, ignoring case. Example: routine "a.b" with one ownerless column argument "x"
		/// gives "a_b_x". A null name appends nothing.
		/// </summary>
		public static string BuildRoutineName(string name, ColumnCollection<SchemaNode> arguments) {
			TextBuilder builder = new TextBuilder();
			if (name != null) {
				builder.Append(StringUtil.Replace(name, ".", "_"));
				foreach (SchemaNode argument in arguments) {
					bool include = false;
					if (argument is RowMatch) {
						foreach (string functionName in RoutineReference.LiteralArgumentFunctions) {
							if (StringUtil.EqualsIgnoreCase(functionName, name)) {
								include = true;
								break;
							}
						}
					} else {
						include = true;
					}
					if (include) {
						string part = RoutineReference.DescribeArgument(argument);
						bool hasPart = part != null && part.Length > 0;
						if (hasPart) {
							builder.Append("_").Append(part);
						}
					}
				}
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// RoutineReference is tested before NamedReference because it is a subclass, and a nested
		/// routine contributes its alias. Pairs, comparisons and logical expressions recurse into
		/// both sides, the latter two putting their operator between underscores. A RowMatch
		/// without a value, and any unrecognised node, give an empty string.
		/// </summary>
		private static string DescribeArgument(SchemaNode node) {
			string result;
			if (node is RoutineReference) {
				RoutineReference routine = (RoutineReference)node;
				result = routine.GetAlias();
			} else if (node is NamedReference) {
				NamedReference reference = (NamedReference)node;
				string ownerName = null;
				if (reference.GetOwner() != null) {
					// The owner's full name passes through BuildRoutineName with no arguments just
					// to turn its dots into underscores.
					ownerName = RoutineReference.BuildRoutineName(reference.GetOwner().GetFullName(), new ColumnCollection<SchemaNode>());
				}
				if (ownerName != null && ownerName.Length > 0) {
					result = ownerName + "_" + RoutineReference.NormalizeIdentifier(reference.GetName());
				} else {
					result = RoutineReference.NormalizeIdentifier(reference.GetName());
				}
			} else if (node is ColumnPair) {
				ColumnPair pair = (ColumnPair)node;
				SchemaNode left = pair.GetLeft();
				SchemaNode right = pair.GetRight();
				TextBuilder builder = new TextBuilder();
				builder.Append(RoutineReference.DescribeArgument(left)).Append("_").Append(RoutineReference.DescribeArgument(right));
				result = builder.ToString();
			} else if (node is ComparisonExpression) {
				ComparisonExpression comparison = (ComparisonExpression)node;
				SchemaNode left = comparison.GetLeft();
				SchemaNode right = comparison.GetRight();
				TextBuilder builder = new TextBuilder();
				builder.Append(RoutineReference.DescribeArgument(left)).Append("_").Append(comparison.GetOperator()).Append("_").Append(RoutineReference.DescribeArgument(right));
				result = builder.ToString();
			} else if (node is LogicalExpression) {
				LogicalExpression logical = (LogicalExpression)node;
				SchemaNode left = logical.GetLeft();
				SchemaNode right = logical.GetRight();
				TextBuilder builder = new TextBuilder();
				builder.Append(RoutineReference.DescribeArgument(left)).Append("_").Append(logical.GetOperator()).Append("_").Append(RoutineReference.DescribeArgument(right));
				result = builder.ToString();
			} else if (node is RowMatch) {
				if (node.HasValue()) {
					result = node.GetSqlValue().Format((string)LiteralValue.Null().GetValue());
				} else {
					result = "";
				}
			} else {
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The first character is always kept, as is every word character. Each later non-word
		/// character is replaced by StringUtil.ToSafeChar.
		/// </summary>
		private static string NormalizeIdentifier(string identifier) {
			string text = "";
			int i = 0;
			while (i < identifier.Length) {
				bool keep = StringUtil.IsWordChar(identifier[i]) || StringUtil.IsEmpty(text);
				if (keep) {
					text = string.Concat(text, identifier[i]);
				} else {
					text += StringUtil.ToSafeChar(identifier[i]);
				}
				i++;
			}
			return text;
		}

		/// <summary>
		/// Routine names whose RowMatch arguments take part in the generated alias.
		/// </summary>
		private static string[] LiteralArgumentFunctions = new string[]{"EXPR", "FORMAT"};
	}
}
