/*
 * Searches for function names that match the filter parameter, using the pattern RFC* as the
 * fallback that As.Uh receives. It then writes one row per result record, keyed by the function
 * name. The reading loop runs after the finally block and uses only the first result table.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;


namespace rys220G
{
	internal class HgZ: Hgu, sv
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
				this.dmw.X("RFC_FUNCTION_SEARCH");
				this.dmw.V();
				Hgy.e(this.dmw, "FUNCNAME", As.Uh(queryParameters.sz("filter"), "RFC*"));
				this.dmw.K();
			}
			catch (Ny ex)
			{
				if (!this.dmx || As.Uz(queryParameters.sz("RFCUrl")))
				{
					throw ex;
				}
				else
				{
					string context = "Function Search";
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
			this.dmw.f(0);
			string functionName = "";
			string fieldName = "";
			string value = "";
			for (int i = 0; i < this.dmw.oo(); i++)
			{
				this.dmw.X(i);
				Pbo fields = this.dmw.oU();
				for (int j = 0; j < fields.G(); j++)
				{
					Hdl field = (Hdl)fields.N(j);
					// Names and values are trimmed. FUNCNAME is written as Name and GROUPNAME as
					// Group, and any other column keeps its own name.
					fieldName = field.Y().Trim();
					bool noCharset = As.Uz(this.T);
					if (!noCharset)
					{
						value = As.Pz(field.V(), this.T).Trim();
					}
					else
					{
						value = As.Pg(field.V()).Trim();
					}
					bool isOther = !fieldName.Equals("FUNCNAME");
					if (!isOther)
					{
						functionName = value;
						queryParameters.dH("Name", value);
					}
					else
					{
						isOther = !fieldName.Equals("GROUPNAME");
						if (!isOther)
						{
							queryParameters.dH("Group", value);
						}
						else
						{
							queryParameters.dH(fieldName, value);
						}
					}
				}
				// Each record is closed with dA, keyed by the most recent FUNCNAME value.
				queryParameters.dA(functionName, null);
			}
		}
	}
}
