/*
 * Variant of ProcedureStatement that takes the procedure name from F.cx()'s primary field. Its
 * binding skips per-value renaming and only calls k, and its loading fills ProcedureCommand alone,
 * leaving BoundParameters and ParameterList untouched.
 */
using System;


namespace QueryEngine
{
	internal sealed class SessionProcedureStatement : ProcedureStatement
	{
		protected internal override QueryField ResolveProcedureIdentifier()
		{
			return F.cx().GetPrimaryField();
		}

		protected internal override void BindParameters()
		{
			k(F, epo, j.KA());
		}

		protected internal override void LoadProcedure()
		{
			this.ValidateProcedureExists();
			if (ProcedureCommand == null)
			{
				QueryField procedure = ResolveProcedureIdentifier();
				try
				{
					string schemaName = procedure.GetSchemaName();
					string catalogName = procedure.GetTableName();
					string text = procedure.GetColumnName();
					ProcedureCommand = j.B(schemaName, catalogName, text);
				}
				catch (Exception exception)
				{
					throw new SinkException("StoredProcedureStatement", ExceptionFormatter.R(exception), exception);
				}
			}
		}
	}
}
