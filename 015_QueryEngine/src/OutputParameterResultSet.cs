/*
 * Executes a stored-procedure command through CommandResultSet and adds access to its parameters.
 * It describes the non-return parameters as ProcedureParameterInfo entries. It reads output and
 * return values back from the command, converting them with the formatter from the provider's
 * settings when those are a SettingsWrapper, otherwise with ValueFormatter.cow.
 */
namespace QueryEngine
{
	using System.Data;
	using System.Data.Common;

	/// <summary>
	/// @exclude
	/// </summary>
	internal class OutputParameterResultSet : CommandResultSet, IParameterSet
	{
		private const int ReturnValueDirection = 0;

		private ProcedureParameterInfo[] parameters;
		private ValueFormatter formatter = null;
		/// <summary>
		/// The base constructor executes the command before this body runs, with properties.ciy
		/// choosing between ExecuteReader and ExecuteNonQuery.
		/// </summary>
		public OutputParameterResultSet(DbCommand command, ParameterList parameterList, BaseSchemaProvider properties) : base(command, properties, properties.ciy)
		{
			parameters = BuildParameters(parameterList);
			
			if(properties != null && properties.cij is SettingsWrapper)
			{
				formatter = ((SettingsWrapper)(object)properties.cij).t();
			}
			else
			{
				formatter = ValueFormatter.cow;
			}
		}

		public ProcedureParameterInfo[] GetParameters()
		{
			return parameters;
		}

		public object GetParameterByName(string name, int type)
		{
			object rawValue = Command.Parameters[name].Value;
			object value = ConvertValue(rawValue, type);
			return value;
		}

		public object GetParameterByIndex(int type)
		{
			// Takes no index: it scans every parameter and keeps the value of the last one with
			// ReturnValue direction, or null when there is none.
			object returnValue = null;
			foreach(DbParameter parameter in Command.Parameters)
			{
				if(parameter.Direction == ParameterDirection.ReturnValue)
				{
					returnValue = parameter.Value;
				}
			}
			object value = ConvertValue(returnValue, type);
			return value;
		}

		private ProcedureParameterInfo[] BuildParameters(ParameterList parameterList)
		{
			Off<ProcedureParameterInfo> infos = new Off<ProcedureParameterInfo>();
			if(parameterList != null)
			{
				for(int i = 0; i < parameterList.H(); i++)
				{
					QueryParameter2 parameter = parameterList.r(i);
					// Parameters with direction 0 are skipped, but the ordinal stays i + 1, so
					// positions keep gaps: a list of return value, a, b yields ordinals 2 and 3.
					if(parameter.U() == ReturnValueDirection)
					{
						continue;
					}

					string name = parameter.e();
					int dataType = parameter.t();
					infos.Add(new ProcedureParameterInfo( i + 1, name, null, null, null, name, parameter.U(), dataType,2000,2000, DataTableBuilder.S(dataType),true, false, BaseSchemaProvider.QP(dataType), null, null));
				}
			}

			ProcedureParameterInfo[] result = infos.S() > 0 ? infos.a(typeof(ColumnDefinition)) : new ProcedureParameterInfo[0];
			return result;
		}
		
		protected internal object ConvertValue(object value, int type)
		{
			// DateTime values are wrapped in DateTimeValue first; string and object requests stop
			// early, and every other type goes through z and then e with the scale from
			// DataTableBuilder.S.
			if(value is System.DateTime)
			{
				value = new DateTimeValue((System.DateTime)value);
			}

			if(type == (int)OMX.string_)
			{
				return formatter.z(value);
			}
			else if(type == (int)OMX.object_)
			{
				return value;
			}

			string text = formatter.z(value);
			return formatter.e(text, type, DataTableBuilder.S(type));
		}
	}
}
