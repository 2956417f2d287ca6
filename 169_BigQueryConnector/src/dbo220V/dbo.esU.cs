/*
 * Produces one parameter row for each named argument of BigQuery routines. Project, dataset and
 * routine come from settings or from CatalogName, SchemaName and ProcedureName on the connection.
 * Any of the three left empty after aoF.q is filled by listing every project, dataset or routine
 * in turn, in nested loops. For each routine, ListRoutineParameters fetches the arguments and
 * AddParameterRow writes each one through V. VX must therefore run first, because it sets V.
 */
using dbo220V;
using System;
using System.Data.Common;

namespace dbo220V {
	class esU: dl {
		public kqR V;
		public string uT() {
			string result = "";
			return result;
		}
		/// <summary>
		/// ordinal counts only arguments that pass the name check, so skipped arguments leave no
		/// gaps. ANY_TYPE arguments are reported as String, and a missing mode becomes IN.
		/// </summary>
		private void ListRoutineParameters(kqR connection, kdZ settings, string projectId, string datasetId, string routineId, string procedureName) {
			settings.RV("ProjectId", projectId);
			settings.RV("DatasetId", datasetId);
			settings.RV("RoutineId", routineId);
			kdZ[] arguments = connection.Wi(new anU(), settings);
			if (arguments.Length == 0) {
				return;
			}
			int ordinal = 0;
			foreach (kdZ argument in arguments) {
				string name = Uv.Cs(argument.nB("name"), "");
				if (Uv.QK(name)) {
					continue;
				}
				string mode = Uv.Cs(argument.nB("mode"), "IN");
				string kind = argument.nB("argumentKind");
				if (Uv.CF(kind, "ANY_TYPE")) {
					AddParameterRow(procedureName, name, "String", mode, ordinal, projectId, datasetId);
				} else {
					string dataType = argument.nB("dataType_typeKind");
					AddParameterRow(procedureName, name, dataType, mode, ordinal, projectId, datasetId);
				}
				ordinal++;
			}
		}
		public void VX(kqR connection) {
			V = connection;
			// Connection values for CatalogName, SchemaName and ProcedureName override the
			// settings. aoF.q then splits the result into project, dataset and routine.
			kdZ settings = aZj.U(connection, true);
			aZj.p(settings, null, null);
			string projectId = settings.nB("DataProjectId");
			string datasetId = settings.nB("DatasetId");
			if (!Uv.QK(connection.ee("CatalogName"))) {
				projectId = connection.ee("CatalogName");
			}
			if (!Uv.QK(connection.ee("SchemaName"))) {
				datasetId = connection.ee("SchemaName");
			}
			bool legacySql = Uv.Cj(settings.nB("useLegacySQL"), true);
			string procedureName = settings.nB("ProcedureName");
			if (!Uv.QK(connection.ee("ProcedureName"))) {
				procedureName = connection.ee("ProcedureName");
			}
			string[] parts = aoF.q(projectId, datasetId, procedureName, legacySql);
			projectId = parts[0];
			datasetId = parts[1];
			string routineId = parts[2];
			var projects = new wia<string>();
			if (Uv.QK(projectId)) {
				using (var projectList = aZj.r(V, settings).v()) {
					for (; projectList.MoveNext();) {
						aZv project = projectList.Current;
						projects.Add(project.x);
					}
				}
			} else {
				projects.Add(projectId);
			}
			using (var projectIterator = projects.v()) {
				for (; projectIterator.MoveNext();) {
					string project = projectIterator.Current;
					var datasets = new wia<string>();
					if (Uv.QK(datasetId)) {
						using (var datasetList = aZj.j(V, settings, project).v()) {
							for (; datasetList.MoveNext();) {
								aZv dataset = datasetList.Current;
								datasets.Add(dataset.x);
							}
						}
					} else {
						datasets.Add(datasetId);
					}
					using (var datasetIterator = datasets.v()) {
						for (; datasetIterator.MoveNext();) {
							string dataset = datasetIterator.Current;
							var routines = new wia<string>();
							if (Uv.QK(routineId)) {
								using (var routineList = aZj.r(V, settings, project, dataset).v()) {
									for (; routineList.MoveNext();) {
										aZv routine = routineList.Current;
										routines.Add(routine.x);
									}
								}
							} else {
								routines.Add(routineId);
							}
							using (var routineIterator = routines.v()) {
								for (; routineIterator.MoveNext();) {
									string routine = routineIterator.Current;
									// When ProcedureName gives no name, each row is reported under
									// its routine's id.
									string routineProcedureName = Uv.QK(procedureName) ? routine : procedureName;
									ListRoutineParameters(V, settings, project, dataset, routine, routineProcedureName);
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Every row is written with IsRequired set to "true" and finished with V.gQ(). Schema and
		/// catalog names are written only when they pass the Uv.QK check.
		/// </summary>
		private void AddParameterRow(string procedureName, string parameterName, string dataType, string direction, int ordinal, string catalogName, string schemaName) {
			V.WR("ParameterName", parameterName);
			V.WR("ProcedureName", procedureName);
			V.WR("other:dataType", dataType);
			V.WR("Direction", direction);
			V.WR("IsRequired", "true");
			V.WR("Ordinal", ordinal.ToString());
			aoF.b(V.gF(), dataType, "REQUIRED", false);
			if (!Uv.QK(schemaName)) {
				V.WR("BaseSchemaName", schemaName);
				V.WR("SchemaName", schemaName);
			}
			if (!Uv.QK(catalogName)) {
				V.WR("BaseCatalogName", catalogName);
				V.WR("CatalogName", catalogName);
			}
			V.gQ();
		}
	}
}
