/*
 * This stored procedure command reads its name parts and arguments from the spec returned by
 * f.rq(). BindParameters rebuilds X in argument order and strips a leading "@" from each name. A
 * simple column takes its value from the bound parameter matched by binding name; any other
 * argument takes its value from its literal schema.
 */
using System;

namespace QueryEngine
{
	sealed class DataSourceProcedureCommand : StoredProcedureCommand
	{
		protected internal override IQueryClause GetNameParts()
		{
			IQueryClause identify = this.f.rq().vK();

			return identify;
		}

		protected internal override void CheckProcedureExists()
		{
			// j() runs before the base existence check.
			j();
			base.CheckProcedureExists();
		}

		protected internal override void BindParameters()
		{
			ParameterList dest = new ParameterList();

			// 全パラメータをバインドする
			IReferenceEnumerator<INode> iterator = this.f.rq().vv().S();
			try
			{
				while (iterator.MoveNext())
				{
					INode paramMD = iterator.Current;
					string paramName = paramMD.C();

					if (paramName.StartsWith("@"))
					{
						paramName = TextUtil.M(paramName, 1);
					}

					object value;
					if (paramMD.vO())
					{
						string bingName = ((ColumnExpr)paramMD).S();
						QueryParameter2 param = ConnectionHelper.C(this.X, bingName);

						// A simple column with no matching bound parameter stops binding by
						// throwing.
						if (param == null)
						{
							throw ErrorFactory.q("CommandException", "Unable to bind the parameter: {0}.", new object[] {
										paramName
									});
						}

						value = param.a();
					}
					else
					{
						// A literal argument without a schema node leaves cmp null, and binds a
						// null value.
						ColumnSchema cmp = paramMD.vT() == null ? null : paramMD.vT().vR();
						value = cmp == null || cmp.j() == LiteralKind.Null ? null : cmp.S();
					}

					QueryParameter2 bean = new QueryParameter2(paramName, value);
					// Each parameter receives the ParameterAttributes setting, with an empty array
					// as the default.
					bean.U(ConfigurationLookup.v.e(SettingKey.ParameterAttributes, new string[0]));
					dest.Add(bean);
				}
			}
			finally
			{
				if (iterator != null)
				{
					((System.IDisposable)iterator).Dispose();
				}
			}


			// X is replaced, so bound values that no argument references are dropped.
			this.X = dest;
		}
	}

}
