/*
 * Turns literal values assigned to columns into named command parameters. The constructor seeds
 * parameterNames from the command's existing entries. Each assignment reference with a non-null
 * literal then gets a fresh name from GetUniqueName, has its value replaced by an "@name"
 * RowMatch, and adds a DbParameter2 to the same CommandParameters, so the rewritten text and that
 * parameter list belong together. Mapping specs are renamed through DefaultValues2.F.
 */
using System;

namespace QueryRewriting
{
	internal class ParameterNameRewriter : BaseRewriter
	{
		private DataConnection connection;
		private CommandParameters parameters;
		private ValueList<string> parameterNames;

		public ParameterNameRewriter(DataConnection dataConnection, CommandParameters commandParameters)
		{
			connection = dataConnection;
			parameters = commandParameters;
			parameterNames = new ValueList<string>();
			if (parameters != null)
			{
				// Seeding with the existing names keeps generated names from colliding with
				// parameters already on the command.
				int i = 0;
				while (i < commandParameters.j())
				{
					parameterNames.Add(((ColumnCollection<DbParameter2>)commandParameters).N(i).N());
					i++;
				}
			}
		}

		protected override MappingSpec Rewrite(MappingSpec spec)
		{
			string name = spec.M();
			if (!StringUtil.uu(name))
			{
				string defaultName = DefaultValues2.F(name);
				// The spec is rebuilt only when nk rejects this pair. An alias for which nk(name,
				// alias) holds is moved to the new name too, and the remaining parts are copied
				// across.
				if (!StringUtil.nk(name, defaultName))
				{
					string alias = spec.v();
					if (StringUtil.nk(name, alias))
					{
						alias = defaultName;
					}
					return MappingSpec.j(spec.j(), spec.L(), defaultName).B(alias).P(spec.q()).j(spec.o()).u(spec.k()).F(spec.i()).v();
				}
			}
			return base.Rewrite(spec);
		}

		protected override NamedReference Rewrite(NamedReference reference)
		{
			if (currentStep == BindingContext.Assignment)
			{
				if (reference is NamedExpression && !reference.IsComputed() && parameters != null)
				{
					LiteralValue value = reference.GetValueType();
					LiteralKind kind = value.r();
					// Null literals stay inline, so no parameter is created for them.
					if (kind == LiteralKind.Null)
					{
						return reference;
					}
					ColumnMapping columns = null;
					string name = GetUniqueName("param", parameterNames, 0);
					NamedExpression replacement;
					if (reference.IsDelimited())
					{
						replacement = new NamedExpression(reference.GetOwner(), reference.GetName(), reference.GetAlias(), (SchemaNode)new RowMatch("@" + name));
					}
					else
					{
						replacement = new NamedExpression(reference.GetOwner(), reference.GetName(), (SchemaNode)new RowMatch("@" + name));
					}
					// The name is recorded before the parameter is built, so the next reference
					// cannot receive it.
					parameterNames.Add(name);
					DbParameter2 parameter;
					if (kind == LiteralKind.Boolean)
					{
						parameter = new DbParameter2(name, 3, (object)value.x(false));
					}
					else
					{
						if (kind == LiteralKind.Number)
						{
							parameter = new DbParameter2(name, 8, (object)value.P(0.0));
						}
						else
						{
							if (kind == LiteralKind.String)
							{
								int dataType = 16;
								if (columns == null)
								{
									string tableName = DefaultValues2.F(currentNode.GetKeyword());
									// columns is a fresh local, so the table's columns are looked
									// up for every string literal. A column not found through q
									// keeps code 16, and codes 5 and 6 take their value through
									// value.G.
									columns = connection.ii((string)null, (string)null, tableName);
								}
								string columnName = reference.GetName();
								if (columns.q(columnName))
								{
									dataType = columns.i(columnName);
								}
								if (dataType == 5 || dataType == 6)
								{
									parameter = new DbParameter2(name, dataType, (object)value.G(DateTimeParameterValue.s()));
								}
								else
								{
									parameter = new DbParameter2(name, dataType, (object)value.W(""));
								}
							}
							else
							{
								parameter = new DbParameter2(name, value.N());
							}
						}
					}
					parameters.Add(parameter);
					return replacement;
				}
			}
			return base.Rewrite(reference);
		}

		private static string GetUniqueName(string prefix, ValueList<string> names, int index)
		{
			// Scans upward from index each time. For example, with prefix "param" and names
			// {param0, param1}, it checks param0 and param1, then returns param2.
			while (names.Contains(prefix + index))
			{
				index++;
			}
			return prefix + index;
		}
	}
}
