/*
 * Gathers the field list of a stored query for a user group and writes one result row per field
 * into queryParameters. Output fields are read first and indexed by their trimmed names. Input
 * fields with a matching name are merged into that output entry, and the rest are appended as
 * separate input entries. The object m is given the workspace setting, the query and the user
 * group before its field lists are read, and m.Wu() runs in the finally block on every exit.
 */
using System;
using System.Data.Common;


namespace rys220G
{
	internal class HeF: Hgs, sv
	{

		/// <summary>
		/// Holds one field while the output and input lists are merged. Its string members start as
		/// "", so a value that is never set, such as ApiName on output fields, is written as an
		/// empty string.
		/// </summary>
		internal sealed class QueryField
		{
			public string Type = "";

			public string Description = "";

			public string ApiName = "";

			public string Name = "";

			public string FieldClass = "";

			public string InputIndex = "";

			public int Length = 0;

			public int Decimals = 0;
		}

		public string dt()
		{
			string str = "";
			return str;
		}

		public void xy(Pyl queryParameters)
		{
			try
			{
				try
				{
					Hgy.p(queryParameters, "UserGroup");
					Hgy.p(queryParameters, "Query");
					this.Y(queryParameters);
					string userGroup = queryParameters.sz("UserGroup");
					bool hasWorkspace = !As.Uz(queryParameters.sz("Workspace"));
					// If As.Uz is true for Workspace, or Workspace equals global in any case,
					// Hgm.s is passed. The value local passes Hgm.W, and any other value passes
					// nothing.
					if (!hasWorkspace)
					{
						this.m.T(Hgm.s);
					}
					else
					{
						bool isOther = !queryParameters.sz("Workspace").ToLower().Equals("global");
						if (!isOther)
						{
							this.m.T(Hgm.s);
						}
						else
						{
							isOther = !queryParameters.sz("Workspace").ToLower().Equals("local");
							if (!isOther)
							{
								this.m.T(Hgm.W);
							}
						}
					}
					this.m.I(queryParameters.sz("Query"));
					this.m.D(userGroup);
					this.m.AM();
					PbN<QueryField> fields = new PbN<QueryField>();
					Pbi fieldIndexes = new Pbi();
					Pbo outputFields = this.m.C();
					for (int i = 0; i < outputFields.G(); i++)
					{
						HdR outputField = (HdR)outputFields.N(i);
						string typeName = this.w(outputField.Y());
						QueryField field = new QueryField();
						field.Name = outputField.a().Trim();
						field.Type = typeName;
						field.Description = outputField.p().Trim();
						field.Decimals = outputField.b();
						field.InputIndex = "";
						field.Length = outputField.C();
						field.FieldClass = "output";
						// Output fields are added to fields before any input field, so the
						// position stored here under the trimmed name is also that field's list
						// index when the merge loop looks it up.
						fieldIndexes.h(field.Name, i);
						fields.Add(field);
					}
					for (int i = 0; i < this.m.L(); i++)
					{
						QueryField field = new QueryField();
						this.m.o(i);
						// The lookup uses the trimmed name, matching how output names were stored,
						// so names with padding are merged into the output field.
						bool known = fieldIndexes.ContainsKey(this.m.b().Trim());
						if (!known)
						{
							string typeName = this.w(this.m.q());
							field.Name = this.m.b().Trim();
							field.ApiName = this.m.r().Trim();
							field.Description = this.m.X().Trim();
							field.Type = typeName;
							field.InputIndex = string.Concat(this.m.M());
							field.Length = this.m.Z();
							field.FieldClass = "input";
							fields.Add(field);
						}
						else
						{
							int index = As.UM(string.Concat(fieldIndexes.D(this.m.b().Trim())));
							field = fields.h(index);
							field.InputIndex = string.Concat(this.m.M());
							// On a merged field, the input description is copied only when the
							// output field has none, so an existing output description is kept.
							bool noDescription = As.Uz(this.m.X());
							if (!noDescription)
							{
								bool hasDescription = !As.Uz(field.Description);
								if (!hasDescription)
								{
									field.Description = this.m.X();
								}
							}
						}
					}
					for (int i = 0; i < fields.p(); i++)
					{
						QueryField field = fields.h(i);
						// Fields for which As.Uz is true on the name produce no row. Each kept
						// field sets eight values and then calls Qd once.
						bool noName = As.Uz(field.Name);
						if (!noName)
						{
							queryParameters.dH("FieldClass", field.FieldClass);
							queryParameters.dH("FieldName", field.Name);
							queryParameters.dH("FieldApiName", field.ApiName);
							queryParameters.dH("FieldDescription", field.Description);
							queryParameters.dH("FieldType", field.Type);
							queryParameters.dH("FieldInputIndex", field.InputIndex);
							queryParameters.dH("FieldDecimals", string.Concat(field.Decimals));
							queryParameters.dH("FieldLength", string.Concat(field.Length));
							queryParameters.Qd();
						}
					}
				}
				catch (Exception ex)
				{
					string message = ex.Message;
					// The detailed error built from dmr and dms is used only when H is set and
					// RFCUrl passes the As.Uz check. Otherwise only the message is kept and is
					// thrown again inside AP.
					bool showDetails = this.H && !As.Uz(queryParameters.sz("RFCUrl"));
					if (showDetails)
					{
						string context = "Get Query Info";
						string format = "ERROR: {0}. Message: {1}";
						object[] array = new object[2];
						array[0] = this.dmr;
						array[1] = this.dms;
						throw HeA.N(context, format, array);
					}
					throw new AP(message);
				}
			}
			finally
			{
				this.m.Wu();
			}
		}
	}
}
