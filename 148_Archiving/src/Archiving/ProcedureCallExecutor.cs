/*
 * Turns a stored procedure name and its parameters into a single "CALL name(...);" or "SET
 * out=name(...);" statement and runs it through the base executor. Parameters with direction 6 are
 * kept apart from the base parameter list. Only the first of them decides the SET form.
 */
using System;

namespace Archiving
{
    internal sealed class ProcedureCallExecutor : StatementExecutor
	{

	public ProcedureCallExecutor()
		{
		m_oOutputParameters = new ValueList<QueryParameter2>();
		}
	
	public override void AddParameter(int iDirection, int iDataType, string strName, string strValue)
		{
		// Direction 6 is kept out of parameterList, so BuildSql never writes it inside the
		// argument list. It is used only as the SET target.
		if (iDirection == 6)
			{
			m_oOutputParameters.Add(new QueryParameter2(strName, iDirection, iDataType, strValue));
			}
		else
			{
			base.AddParameter(iDirection, iDataType, strName, strValue);
			}
		}

	public override void ExecuteStatement(ResultSetCursor2 oRecordset, bool oAutoCommmit)
		{
		base.ExecuteStatement(oRecordset, oAutoCommmit);
		// A cursor whose packet size is still zero after execution has its result header read
		// here. The caller does not have to do it.
		if (oRecordset.GetPacketSize() == 0)
			{
			oRecordset.ReadResultHeader();
			}	
		}

	protected internal override void BuildSql(bool oAutoCommmit)
		{
		PacketBuilder oQueryStrBuff = new PacketBuilder();
		oQueryStrBuff.Assign(this.sql);
		PacketBuilder oQueryStr = new PacketBuilder();
		// Only a copy of the name is quoted; this.sql itself stays as it was.
		PacketProtocol.QuoteIdentifier(oQueryStrBuff);
		oQueryStr.Append(oQueryStrBuff.GetText());
		//Build the CALL String
		QueryParameter2 oOutResult = null;
		// Only the first direction-6 parameter is used; any others are ignored.
		if (m_oOutputParameters.GetCount() > 0)
			oOutResult = m_oOutputParameters.GetAt(0);
		PacketBuilder buf_tmp = new PacketBuilder();
		if (oOutResult == null)
			{
			buf_tmp.Append("CALL ");
			buf_tmp.Append(oQueryStr.GetText());
			buf_tmp.Append("(");
			}
		else
			{
			buf_tmp.Append("SET ");
			buf_tmp.Append(oOutResult.GetName());
			buf_tmp.Append("=");
			buf_tmp.Append(oQueryStr.GetText());
			buf_tmp.Append("(");
			}
		// Example: with no direction-6 parameter, an input value 5 that needs no quotes and an
		// output parameter b, the statement becomes "CALL <quoted name>(5, @b);". Direction-2
		// parameters are written as @name, not as values.
		for (int i = 0; i < (parameterList.GetLength()); i++)
			{
			QueryParameter2 oParameterObj = parameterList.GetItem(i);
			string strCallParameter = oParameterObj.GetName();
			if (i > 0)
				{
				buf_tmp.Append(", ");
				}
			if (oParameterObj.IsPlaceholder())
				{
				buf_tmp.Append(oParameterObj.GetName());
				}
			else if (oParameterObj.IsOutput())
				{
				buf_tmp.Append("@");
				buf_tmp.Append(strCallParameter);
				}
			else if (oParameterObj.RequiresQuotes())
				{
				buf_tmp.Append("'");
				buf_tmp.Append(this.EscapeString(oParameterObj.GetValueText()));
				buf_tmp.Append("'");
				}
			else
				{
				buf_tmp.Append(oParameterObj.GetValueText());
				}
			}
		buf_tmp.Append(");");
		// This replaces the base text-substitution result. The base ExecuteStatement then encodes
		// and sends sqlBuilder. The autocommit flag is ignored here.
		sqlBuilder.Clear();
		sqlBuilder.Append(buf_tmp.GetText());
		}

	private ValueList<QueryParameter2> m_oOutputParameters;
	}
}
