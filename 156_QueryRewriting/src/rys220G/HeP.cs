/*
 * Sets up a table-read function, fills its tables and values from queryParameters, and then takes
 * the TABLE_ROWS export as the row count. The function name is RFC_READ_TABLE unless
 * ReadTableFunction is given. The fields table gets one row per requested column, and the options
 * table gets one row per condition that Hgy.e returns for the Query text. NoData, RowCount and
 * RowIndex are passed on only when they are given. dmx marks the step whose failure turns into a
 * detailed error in the catch block.
 */
using System;
using System.Data.Common;


namespace rys220G
{
	internal class HeP: Hgu, sv
	{
		public string dt()
		{
			string str = "";
			return str;
		}

		public void xy(Pyl queryParameters)
		{
			Hgy.p(queryParameters, "Table");
			bool noData = false;
			try
			{
				this.C(queryParameters);
				string functionName = "RFC_READ_TABLE";
				bool condition = As.Uz(queryParameters.sz("ReadTableFunction"));
				if (!condition)
				{
					functionName = queryParameters.sz("ReadTableFunction");
				}
				this.dmw.X(functionName);
				this.dmx = false;
				this.dmw.V();
				this.dmx = false;
				string[] columnNames = this.h(queryParameters, "cols");
				// A cols value that is exactly one asterisk means all columns, so the list is
				// dropped and no fields rows are added. For example, "*" gives null, while "*,A"
				// is kept as two entries.
				condition = (columnNames == null || columnNames.Length != 1 || !columnNames[0].Equals("*"));
				if (!condition)
				{
					columnNames = null;
				}
				string query = queryParameters.sz("Query");
				for (int i = 0; i < this.dmw.r(); i++)
				{
					this.dmw.f(i);
					condition = !this.dmw.oD().ToLower().Equals("fields");
					if (!condition)
					{
						condition = (columnNames != null && columnNames.Length > 0);
						if (!condition)
						{
							continue;
						}
						// One fields row is created for each requested column, and the fieldname
						// cell of row j receives columnNames[j].
						this.dmw.a(columnNames.Length);
						for (int j = 0; j < columnNames.Length; j++)
						{
							this.dmw.X(j);
							Pbo fields = this.dmw.oU();
							for (int k = 0; k < fields.G(); k++)
							{
								Hdl field = (Hdl)fields.N(k);
								condition = !As.UM(field.Y(), "fieldname");
								if (!condition)
								{
									field.L(columnNames[j]);
								}
							}
						}
					}
					else
					{
						condition = !this.dmw.oD().ToLower().Equals("options");
						if (!condition)
						{
							condition = (query == null || query.Length <= 0);
							if (!condition)
							{
								Pbo conditions = Hgy.e(query);
								this.dmw.a(conditions.G());
								for (int l = 0; l < conditions.G(); l++)
								{
									this.dmw.X(l);
									Pbo fields = this.dmw.oU();
									for (int k = 0; k < fields.G(); k++)
									{
										Hdl field = (Hdl)fields.N(k);
										condition = !As.UM(field.Y(), "text");
										if (!condition)
										{
											// dmx is true only while a condition text is being
											// written. If that write fails, the catch block
											// reports dmy as 500 with the message in H, which
											// includes the field's allowed length and the length
											// of As.iT(query). dmx is reset right afterwards, so
											// later failures take the plain path.
											this.dmx = true;
											this.H = string.Concat(new object[]
											{
												"Failed on condition \"",
												(string)conditions.p(l),
												"\". The entered condition exceeds the maximum length allowed by SAP. Please enter a shorter condition. The allowed length is: ",
												field.w(),
												", the entered length is: ",
												As.iT(query).Length,
												"."
											});
											this.dmy = 500;
											field.L((string)conditions.p(l));
											this.dmx = false;
										}
									}
								}
							}
						}
					}
				}
				Hgy.e(this.dmw, "QUERY_TABLE", queryParameters.sz("Table"));
				// The raw NoData text is passed on only when As.UB returns true for it.
				noData = As.UB(queryParameters.sz("NoData"), false);
				if (noData)
				{
					Hgy.e(this.dmw, "NO_DATA", queryParameters.sz("NoData"));
				}
				condition = As.Uz(queryParameters.sz("RowCount"));
				if (!condition)
				{
					Hgy.e(this.dmw, "ROWCOUNT", queryParameters.sz("RowCount"));
				}
				condition = As.Uz(queryParameters.sz("RowIndex"));
				if (!condition)
				{
					Hgy.e(this.dmw, "ROWSKIPS", queryParameters.sz("RowIndex"));
				}
				this.dmx = false;
				this.dmw.K();
				this.dmx = false;
			}
			catch (Exception ex)
			{
				string message = ex.Message;
				// A message that contains DATA_BUFFER_EXCEEDED is wrapped in a hint to select
				// fewer columns before it is thrown as AP.
				bool condition = (message.IndexOf("DATA_BUFFER_EXCEEDED") != -1);
				if (condition)
				{
					message = HeA.j("{0} SAP row buffer exceeded. Fewer columns must be selected.", new object[] { message });
				}
				condition = (this.dmx && !As.Uz(queryParameters.sz("RFCUrl")));
				if (condition)
				{
					string context = "Get Row Count";
					string format = "ERROR: {0}. Message: {1}";
					object[] array = new object[2];
					array[0] = this.dmy;
					array[1] = this.H;
					throw HeA.N(context, format, array);
				}
				throw new AP(message);
			}
			finally
			{
				if (!this.e(this.dmz))
				{
					this.dmw.Wu();
				}
			}
			bool found = false;
			// The export list is searched for TABLE_ROWS. The first match writes Count and stops
			// the loop. If there is no match, an error is raised that points to the custom
			// function.
			Pbo exportParameters = ((HRv)this.dmw).w();
			for (int i = 0; i < exportParameters.G(); i++)
			{
				HdZ parameter = (HdZ)exportParameters.N(i);
				if (As.UM(parameter.M(), "TABLE_ROWS"))
				{
					queryParameters.dH("Count", As.ig(parameter.I()));
					queryParameters.Qd();
					found = true;
					break;
				}
			}
			if (!found)
			{
				throw HeA.N("Get Row Count", "The row count could not be determined. Make sure the custom RFC_READ_TABLE has been added.", new object[0]);
			}
		}

		/// <summary>
		/// Turns a comma-separated parameter into an array of trimmed parts from As.Pd. Both null
		/// and "" return an empty array, so this method never returns null.
		/// </summary>
		protected internal string[] h(Pyl queryParameters, string name)
		{
			string value = queryParameters.sz(name);
			bool isEmpty = value == null;
			string[] result;
			if (isEmpty)
			{
				result = new string[0];
			}
			else
			{
				isEmpty = "".Equals(value);
				if (isEmpty)
				{
					result = new string[0];
				}
				else
				{
					string[] parts = As.Pd(value, ",");
					string[] trimmed = new string[parts.Length];
					for (int i = 0; i < parts.Length; i++)
					{
						trimmed[i] = parts[i].Trim();
					}
					result = trimmed;
				}
			}
			return result;
		}
	}
}
