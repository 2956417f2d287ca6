/*
 * Lists routine parameters, one entry per named argument. PP resolves project, dataset and
 * procedure name, with context values taking over from settings, and then lets THB.g split them
 * into three parts. Any part left blank is filled by walking Tce.q projects, Tce.o datasets or
 * Tce.E routines. For each routine, AddRoutineParameters fetches the arguments with a THq request
 * and AddParameter writes each one through C, so PP sets C before anything else.
 */
using System;
using bot666e0a;
using bot4d2f67;
using bot7c8e93;
namespace dbo200c
{
    internal class Tqu : Jq
    {
        public fIf C;
        public string PV() 
        { 
            string result = "";
            return result; 
        }
        /// <summary>
        /// The ids are written into the shared settings, so each call replaces the previous
        /// routine's ids before its THq request. Ordinal counts only argument rows that have a
        /// name: for rows named a, '' and b, a gets 0 and b gets 1.
        /// </summary>
        private void AddRoutineParameters(fIf context, fvP settings, string projectId, string datasetId, string routineId, string procedureName)
        {
            settings.OY("ProjectId", projectId);
            settings.OY("DatasetId", datasetId);
            settings.OY("RoutineId", routineId);
            fvP[] rows = context.lW(new THq(), settings);
            if (rows.Length == 0)
            {
                return;
            }
            int ordinal = 0;
            foreach (fvP row in rows)
            {
                string name = DZ.tE(row.Kf("name"), "");
                if (DZ.Kn(name))
                {
                    continue;
                }
                string mode = row.Kf("mode");
                string argumentKind = row.Kf("argumentKind");
                // Arguments of kind ANY_TYPE are reported with data type String; all others use
                // dataType_typeKind.
                if (DZ.tn(argumentKind, "ANY_TYPE"))
                {
                    AddParameter(procedureName, name, "String", mode, ordinal, projectId, datasetId);
                }
                else
                {
                    string dataType = row.Kf("dataType_typeKind");
                    AddParameter(procedureName, name, dataType, mode, ordinal, projectId, datasetId);
                }
                ordinal++;
            }
        }
        public void PP(fIf context)
        {
            C = context;
            fvP settings = Tce.d(context, true);
            string projectId = settings.Kf("ProjectId");
            string datasetId = settings.Kf("DatasetId");
            if (!DZ.Kn(context.Kj("CatalogName")))
            {
                projectId = context.Kj("CatalogName");
            }
            if (!DZ.Kn(context.Kj("SchemaName")))
            {
                datasetId = context.Kj("SchemaName");
            }
            // true is passed as the fallback for useLegacySQL, which only feeds THB.g.
            bool useLegacySql = DZ.th(settings.Kf("useLegacySQL"), true);
            string procedureName = settings.Kf("ProcedureName");
            if (!DZ.Kn(context.Kj("ProcedureName")))
            {
                procedureName = context.Kj("ProcedureName");
            }
            // After this point the three parts from THB.g replace projectId and datasetId and
            // supply routineId. The unsplit procedureName is kept as the name to report.
            string[] parts = THB.g(projectId, datasetId, procedureName, useLegacySql);
            projectId = parts[0];
            datasetId = parts[1];
            string routineId = parts[2];
            Nkw<string> projects = new Nkw<string>();
            if (!DZ.Kn(projectId))
            {
                projects.Add(projectId);
            }
            else
            {
                foreach (TcY projectItem in Tce.q(C, settings))
                {
                    projects.Add(projectItem.r);
                }
            }
            foreach (string project in projects)
            {
                Nkw<string> datasets = new Nkw<string>();
                if (!DZ.Kn(datasetId))
                {
                    datasets.Add(datasetId);
                }
                else
                {
                    foreach (TcY datasetItem in Tce.o(C, settings, project))
                    {
                        datasets.Add(datasetItem.r);
                    }
                }
                foreach (string dataset in datasets)
                {
                    Nkw<string> routines = new Nkw<string>();
                    if (!DZ.Kn(routineId))
                    {
                        routines.Add(routineId);
                    }
                    else
                    {
                        foreach (TcY routineItem in Tce.E(C, settings, project, dataset))
                        {
                            routines.Add(routineItem.r);
                        }
                    }
                    foreach (string routine in routines)
                    {
                        // A given procedure name is reported for each routine; without one, each
                        // routine's own id becomes ProcedureName.
                        string name = procedureName;
                        if (DZ.Kn(name))
                        {
                            name = routine;
                        }
                        AddRoutineParameters(C, settings, project, dataset, routine, name);
                    }
                }
            }
        }
        /// <summary>
        /// Each parameter is marked IsRequired true, and Ordinal is written as decimal text. THB.p
        /// gets C.iO() together with the type and direction. Schema and catalog keys are written
        /// only when DZ.Kn is false for them.
        /// </summary>
        private void AddParameter(string procedureName, string parameterName, string dataType, string direction, 
            int ordinal, string catalog, string schema)
        {
            C.lQ("ParameterName", parameterName);
            C.lQ("ProcedureName", procedureName);
            C.lQ("other:dataType", dataType);
            C.lQ("Direction", direction);
            C.lQ("IsRequired", "true");
            C.lQ("Ordinal", "" + ordinal);
            THB.p(C.iO(), dataType, direction);
            if (!DZ.Kn(schema))
            {
                C.lQ("BaseSchemaName", schema);
                C.lQ("SchemaName", schema);
            }
            if (!DZ.Kn(catalog))
            {
                C.lQ("BaseCatalogName", catalog);
                C.lQ("CatalogName", catalog);
            }
            C.ij();
        }
    }
}
