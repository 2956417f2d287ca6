/*
 * Reads field descriptions for each entry of Tables through DDIF_FIELDINFO_GET. Each DFIES_TAB
 * record becomes one row listing every column's index, name and decoded value. The parameter list
 * is searched once for TABNAME and ALL_TYPES, and those two positions are reused for every table.
 */
using System;
using System.Data.Common;


namespace rys220G
{
	internal class Hem: Hgu, sv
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
				string unspecifiedTableName = "";
				this.C(queryParameters);
				this.dmw.X("DDIF_FIELDINFO_GET");
				this.dmw.V();
				// -1 means the parameter was not found. A missing TABNAME stops the method before
				// any table is handled, while a missing ALL_TYPES only means T is never set.
				int allTypesIndex = -1;
				int tableNameIndex = -1;
				Pbo parameters = this.dmw.U();
				for (int i = 0; i < parameters.G(); i++)
				{
					HdZ parameter = (HdZ)parameters.N(i);
					bool isAllTypes = "ALL_TYPES".Equals(parameter.M());
					if (!isAllTypes)
					{
						bool isTableName = "TABNAME".Equals(parameter.M());
						if (isTableName)
						{
							tableNameIndex = i;
						}
					}
					else
					{
						allTypesIndex = i;
					}
				}
				bool condition = tableNameIndex == -1;
				if (condition)
				{
					string context = "GetFieldInfo";
					string format = "Unable to find the parameter {0} on function module {1}.";
					object[] array = new object[2];
					array[0] = "TABNAME";
					array[1] = "DDIF_FIELDINFO_GET";
					throw HeA.N(context, format, array);
				}
				for (int i = 0; i < queryParameters.su("Tables"); i++)
				{
					unspecifiedTableName = queryParameters.dF("Tables", i);
					// Entries for which As.Uz is true are skipped and cause no call.
					condition = As.Uz(unspecifiedTableName);
					if (!condition)
					{
						condition = allTypesIndex != -1;
						if (condition)
						{
							((HdZ)parameters.N(allTypesIndex)).q("T");
						}
						((HdZ)parameters.N(tableNameIndex)).q(unspecifiedTableName);
						this.dmw.K();
						for (int j = 0; j < this.dmw.r(); j++)
						{
							this.dmw.f(j);
							// Only the DFIES_TAB result table becomes rows, and every other table
							// is ignored.
							condition = !"DFIES_TAB".Equals(this.dmw.oD());
							if (!condition)
							{
								for (int k = 0; k < this.dmw.oo(); k++)
								{
									this.dmw.X(k);
									// Row numbering restarts at 0 for each table, so Row together
									// with the Tables value written before Qd identifies a record.
									queryParameters.dH("Row", string.Concat(k));
									Pbo columns = this.dmw.oU();
									for (int l = 0; l < columns.G(); l++)
									{
										Hdl column = (Hdl)columns.N(l);
										queryParameters.dH("Column#", string.Concat(l));
										queryParameters.dH("Name#", column.Y());
										// Values are decoded with As.Pz using the charset in T
										// when one is set, and with As.Pg otherwise.
										condition = As.Uz(this.T);
										if (!condition)
										{
											queryParameters.dH("Value#", As.Pz(column.V(), this.T));
										}
										else
										{
											queryParameters.dH("Value#", As.Pg(column.V()));
										}
									}
									queryParameters.dH("Tables", unspecifiedTableName);
									queryParameters.Qd();
								}
							}
						}
					}
				}
			}
			catch (Ny ex)
			{
				// If dmx is not set, or As.Uz is true for RFCUrl, the original exception is thrown
				// again. Otherwise a GetFieldInfo error is built from dmy and H.
				if (!this.dmx || As.Uz(queryParameters.sz("RFCUrl")))
				{
					throw ex;
				}
				else
				{
					string context = "GetFieldInfo";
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
		}
	}
}
