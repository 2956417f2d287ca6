/*
 * Writes one row per named routine argument, giving name, procedure, type, direction, ordinal,
 * schema and catalog. ro starts from the DataProjectId, DatasetId and ProcedureName settings, lets
 * the context's CatalogName, SchemaName and ProcedureName replace them, and splits them with
 * EKh.A. Each level that comes out empty is filled by listing: projects from Exu.N, datasets from
 * Exu.P, routines from Exu.H. AddRoutineParameters then runs for each project, dataset and routine
 * combination, all through the shared context A and settings object.
 */
using dbo230h;
using System;

namespace dbo230h
{
	internal class EWN : RO
	{
		public string Sp()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Writes the three ids into the shared settings before context.Dp, so each call overwrites
		/// the ids left by the previous one.
		/// </summary>
		private void AddRoutineParameters(hmx context, Kqf settings, string projectId, string datasetId, string routineId, string procedureName)
		{
			settings.nD("DataProjectId", projectId);
			settings.nD("DatasetId", datasetId);
			settings.nD("RoutineId", routineId);
			Kqf[] array = context.Dp(new EEE(), settings);
			if (array.Length == 0)
			{
				return;
			}
			// num counts only named arguments, so arguments [a, unnamed, b] get ordinals 0 and 1.
			int num = 0;
			Kqf[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				Kqf kqf = array2[i];
				string text = aa.PJ(kqf.Ca("name"), "");
				if (!aa.SZ(text))
				{
					// "IN" is passed to aa.PJ as the fallback for mode, just as "" is for name.
					string text2 = aa.PJ(kqf.Ca("mode"), "IN");
					string text3 = kqf.Ca("argumentKind");
					// ANY_TYPE arguments are reported as "String", because the dataType_typeKind
					// field is only read in the else branch.
					if (aa.PV(text3, "ANY_TYPE"))
					{
						this.AddParameterRow(procedureName, text, "String", text2, num, projectId, datasetId);
					}
					else
					{
						string text4 = kqf.Ca("dataType_typeKind");
						this.AddParameterRow(procedureName, text, text4, text2, num, projectId, datasetId);
					}
					num++;
				}
			}
		}

		public void ro(hmx c)
		{
			this.A = c;
			Kqf kqf = Exu.B(c, true);
			Exu.I(kqf, null, null);
			string text = kqf.Ca("DataProjectId");
			string text2 = kqf.Ca("DatasetId");
			if (!aa.SZ(c.Cq("CatalogName")))
			{
				text = c.Cq("CatalogName");
			}
			if (!aa.SZ(c.Cq("SchemaName")))
			{
				text2 = c.Cq("SchemaName");
			}
			// The useLegacySQL setting, read through aa.Pg with true as its fallback, is the flag
			// EKh.A uses to split the three names.
			bool flag = aa.Pg(kqf.Ca("useLegacySQL"), true);
			string text3 = kqf.Ca("ProcedureName");
			if (!aa.SZ(c.Cq("ProcedureName")))
			{
				text3 = c.Cq("ProcedureName");
			}
			string[] array = EKh.A(text, text2, text3, flag);
			text = array[0];
			text2 = array[1];
			// The third part from EKh.A is the routine id to match. The unsplit text3 stays as the
			// label for the ProcedureName column.
			string text4 = array[2];
			SlR<string> slR = new SlR<string>();
			if (!aa.SZ(text))
			{
				slR.Add(text);
			}
			else
			{
				using (KKh<ExC> keys = Exu.N(this.A, kqf).R())
				{
					while (keys.MoveNext())
					{
						ExC exC = keys.Current;
						slR.Add(exC.P);
					}
				}
			}
			using (KKh<string> keys2 = slR.R())
			{
				while (keys2.MoveNext())
				{
					string text5 = keys2.Current;
					SlR<string> slR2 = new SlR<string>();
					if (!aa.SZ(text2))
					{
						slR2.Add(text2);
					}
					else
					{
						using (KKh<ExC> keys3 = Exu.P(this.A, kqf, text5).R())
						{
							while (keys3.MoveNext())
							{
								ExC exC = keys3.Current;
								slR2.Add(exC.P);
							}
						}
					}
					using (KKh<string> keys4 = slR2.R())
					{
						while (keys4.MoveNext())
						{
							string text6 = keys4.Current;
							SlR<string> slR3 = new SlR<string>();
							if (!aa.SZ(text4))
							{
								slR3.Add(text4);
							}
							else
							{
								using (KKh<ExC> keys5 = Exu.H(this.A, kqf, text5, text6).R())
								{
									while (keys5.MoveNext())
									{
										ExC exC = keys5.Current;
										slR3.Add(exC.P);
									}
								}
							}
							using (KKh<string> keys6 = slR3.R())
							{
								while (keys6.MoveNext())
								{
									string text7 = keys6.Current;
									// When no procedure name was given, each routine's own id
									// becomes its label, so a listed routine "r1" gets rows
									// labelled "r1".
									string text8 = text3;
									if (aa.SZ(text8))
									{
										text8 = text7;
									}
									this.AddRoutineParameters(this.A, kqf, text5, text6, text7, text8);
								}
							}
						}
					}
				}
			}
		}

		private void AddParameterRow(string procedureName, string parameterName, string dataType, string direction, int ordinal, string projectId, string datasetId)
		{
			this.A.Dx("ParameterName", parameterName);
			this.A.Dx("ProcedureName", procedureName);
			this.A.Dx("other:dataType", dataType);
			this.A.Dx("Direction", direction);
			// IsRequired is written as "true" for every argument, whatever its mode.
			this.A.Dx("IsRequired", "true");
			this.A.Dx("Ordinal", string.Concat(ordinal));
			EKh.N(this.A.au(), dataType, "REQUIRED", false);
			// Schema and catalog columns are written only when aa.SZ does not hold for the id, so
			// such a row carries none.
			if (!aa.SZ(datasetId))
			{
				this.A.Dx("BaseSchemaName", datasetId);
				this.A.Dx("SchemaName", datasetId);
			}
			if (!aa.SZ(projectId))
			{
				this.A.Dx("BaseCatalogName", projectId);
				this.A.Dx("CatalogName", projectId);
			}
			this.A.ap();
		}

		public hmx A;
	}
}
