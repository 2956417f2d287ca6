/*
 * Describes the interface of the function named in Function by writing its parameters as rows.
 * Request parameters come first, then response parameters, then one row for each column of every
 * table. HeH uses this class with Function set to RFC_READ_TABLE. Nothing is written when As.UB
 * returns true for usesapclient.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;


namespace rys220G
{
	internal class Hgb: Hgu, sv
	{
		public string dt()
		{
			string str = "";
			return str;
		}

		public void xy(Pyl queryParameters)
		{
			try
			{
				this.C(queryParameters);
				this.dmw.X(queryParameters.sz("Function"));
				this.dmw.V();
			}
			catch (Ny ex)
			{
				if (!this.dmx || As.Uz(queryParameters.sz("RFCUrl")))
				{
					throw ex;
				}
				else
				{
					string context = "Function Info";
					string format = "ERROR: {0}. Message: {1}";
					object[] array = new object[2];
					array[0] = this.dmy;
					array[1] = this.H;
					throw HeA.N(context, format, array);
				}
			}
			finally
			{
				if (!this.e(this.dmz))
				{
					base.dmw.Wu();
				}
			}
			bool useSapClient = As.UB(queryParameters.sz("usesapclient"), false);
			if (!useSapClient)
			{
				Pbo tableParameters = new Pbo();
				// tableParameters is filled only in this loop and is read only by the column loop
				// below.
				Pbo requestParameters = base.dmw.U();
				int i = 0;
				while (i < requestParameters.G())
				{
					HdZ parameter = (HdZ)requestParameters.N(i);
					string name = parameter.M();
					queryParameters.dH("ParamType", "REQUEST");
					queryParameters.dH("ParamName", name);
					// ParamDataType holds the numeric type code as text. Only column rows also
					// carry ColType, which is the name Hgy.S gives for that code.
					queryParameters.dH("ParamDataType", string.Concat(parameter.o()));
					queryParameters.dH("ColLength", string.Concat(parameter.r()));
					string typeName = Hgy.S(parameter.o());
					// A parameter whose Hgy.S name is Table or Structure is remembered by name, so
					// the columns of its table can later be marked as request columns.
					bool isScalar = !typeName.Equals("Table") && !typeName.Equals("Structure");
					if (!isScalar)
					{
						tableParameters.Add(name);
					}
					queryParameters.dA(name, null);
					i++;
				}
				Pbo responseParameters = this.dmw.U();
				for (i = 0; i < responseParameters.G(); i++)
				{
					HdZ parameter = (HdZ)responseParameters.N(i);
					string name = parameter.M();
					queryParameters.dH("ParamType", "RESPONSE");
					queryParameters.dH("ParamName", name);
					queryParameters.dH("ParamDataType", string.Concat(parameter.o()));
					queryParameters.dH("ColLength", string.Concat(parameter.r()));
					queryParameters.dA(name, null);
				}
				for (i = 0; i < this.dmw.r(); i++)
				{
					this.dmw.f(i);
					string tableName = this.dmw.oD();
					Pbo columns = this.dmw.oU();
					for (int j = 0; j < columns.G(); j++)
					{
						Hdl column = (Hdl)columns.N(j);
						string columnName = column.Y();
						int columnType = column.b();
						int columnLength = column.w();
						queryParameters.dH("TableName", tableName);
						// A table whose name was remembered above gives REQUESTCOLUMN rows, and
						// any other table gives RESPONSECOLUMN rows.
						queryParameters.dH("ParamType", tableParameters.Contains(tableName) ? "REQUESTCOLUMN" : "RESPONSECOLUMN");
						queryParameters.dH("ParamName", columnName);
						queryParameters.dH("ParamDataType", string.Concat(columnType));
						queryParameters.dH("ColType", Hgy.S(columnType));
						queryParameters.dH("ColLength", string.Concat(columnLength));
						queryParameters.Qd();
					}
				}
			}
		}

		/// <summary>
		/// Returns dmw as it is, so the caller works on the same object this instance used.
		/// </summary>
		public HRl U()
		{
			return this.dmw;
		}
	}
}
