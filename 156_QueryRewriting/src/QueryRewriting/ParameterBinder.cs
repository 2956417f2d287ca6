/*
 * Extends procedure parameter handling for statements that name an execution target. The target
 * resolves from it, its parameter list is loaded once from that target's catalog, schema and name,
 * and each named argument of an Execute statement is matched to one of those parameters. Without
 * an execution target, each step falls back to the base class.
 */
namespace QueryRewriting
{
	internal sealed class ParameterBinder : ProcedureParameterCollection
	{
		protected internal override SelectQuery ResolveTarget()
		{
			SelectQuery target;
			if ((query.GetExecTarget() == null))
			{
				target = base.ResolveTarget();
			}
			else
			{
				target = query.GetExecTarget().ToSelectQuery();
			}
			return target;
		}
		protected internal override void BindParameters()
		{
			BindParameterValues(query, boundParameters, dataSource.GetServerOptions());
		}
		protected internal override void ValidateParameters()
		{
			if ((query.GetExecTarget() == null))
			{
				procedureParameters = null;
				base.ValidateParameters();
			}
			else
			{
				InitializeParameters();
				// The list is loaded only while it is null, so later calls reuse it.
				if ((procedureParameters == null))
				{
					SelectQuery target = ResolveTarget();
					try
					{
						string catalog = target.GetCatalog();
						string schema = target.GetSchema();
						string name = target.GetName();
						procedureParameters = new ParameterList(GetBinder().LoadTriggers(catalog, schema, name));
						inputParameters = new ParameterList();
						ProcedureParameterInfo[] parameters = procedureParameters.Sort();
						for (int index = 0; index < parameters.Length; index++)
						{
							ProcedureParameterInfo parameter = parameters[index];
							// A '*' parameter of direction 1 is removed from the list and recorded
							// only through hasWildcardParameter.
							if (("*".Equals(parameter.GetName()) && (parameter.GetDirection() == 1)))
							{
								procedureParameters.RemoveItem(parameter);
								hasWildcardParameter = true;
							}
							else
							{
								// Directions 1, 4 and 2 count as inputs; any other direction stays
								// only in the full list.
								if (((parameter.GetDirection() == 1) 
											|| ((parameter.GetDirection() == 4) 
											|| (parameter.GetDirection() == 2))))
								{
									inputParameters.AddItem(parameter);
								}
							}
						}
					}
					catch (System.Exception ex)
					{
						throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.Parameter);
					}
					if (((query != null) 
								&& ((query.GetStatement() != null) 
								&& ((query.GetOperation() == ChangeOperation.Execute))))) {
						namedParameters = new ParameterList();
						namedVariables = new ResultList<VariableExpression>();
						ExpressionList<Expression2> expressions = query.GetStatement().GetExpressions();
						for (int index = 0; index < expressions.Count(); index++)
						{
							Expression2 expression = expressions.GetAt(index);
							VariableExpression variable = ((VariableExpression)(expression.GetValue()));
							// Unnamed and prefixed variables are skipped and get no entry in
							// either list.
							if ((variable.HasName() == false))
							{
								continue;
							}
							if (variable.IsPrefixed())
							{
								continue;
							}
							ProcedureParameterInfo match = FindParameter(expression.GetName(), 0);
							if ((match == null))
							{
								// Fallback lookups: 'id#2' is tried as 'id', a name starting with
								// '@' is retried with the second argument 1, and 'count' is tried
								// as '@count'.
								int position = ((expression.GetName() == null) ? (- 1) : expression.GetName().IndexOf("#"));
								if ((position > -1))
								{
									match = FindParameter(expression.GetName().Substring(0, position), 0);
								}
								else if (StringUtil2.StartsWith(expression.GetName(), "@"))
								{
									match = FindParameter(expression.GetName(), 1);
								}
								else
								{
									match = FindParameter(("@" + expression.GetName()), 0);
								}
							}
							if ((match == null))
							{
								throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.Parameter, "The parameter \'{0}\' does not exist.", new object[] {
											expression.GetName()});
							}
							// Both lists grow together, so each index pairs a parameter with its
							// variable.
							namedParameters.AddItem(match);
							namedVariables.Add(variable);
						}
					}
				}
			}
		}
	}
}
