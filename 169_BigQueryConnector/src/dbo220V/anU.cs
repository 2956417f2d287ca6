/*
 * Fetches one routine by project, dataset and routine id with a GET and writes each entry under
 * /json/arguments as a row, with no extra list-level columns. The ids are resolved through aoF.q,
 * and each missing one raises an error before the request is made. A 404 reply returns with no
 * rows.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal class anU : aoF, dl
	{
		public string uT()
		{
			string result = "";
			return result;
		}

		public void VX(kqR parameters)
		{
			dzd = parameters;
			this.x();
			string projectId = Uv.Cs((string)dzd.ee("DataProjectId"), "");
			string datasetId = Uv.Cs((string)dzd.ee("DatasetId"), "");
			string routineId = Uv.Cs((string)dzd.ee("RoutineId"), "");
			bool useLegacySql = Uv.Cj(dzd.ee("UseLegacySQL"), true);
			string[] array = aoF.q(projectId, datasetId, routineId, useLegacySql);
			projectId = array[0];
			datasetId = array[1];
			routineId = array[2];
			bool flag = Uv.QK(projectId);
			if (flag)
			{
				throw aog.D("GoogleBigQueryCore", "DataProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
			}
			flag = Uv.QK(datasetId);
			if (flag)
			{
				throw aog.D("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
			}
			flag = Uv.QK(routineId);
			if (flag)
			{
				throw new lj("GoogleBigQuery", "RoutineId required to get procedure schema");
			}
			string response = "";
			string path = Uv.oQ(projectId) + "/datasets/" + Uv.oQ(datasetId) + "/routines/" + Uv.oQ(routineId);
			aw webRequest = this.o(path, null);
			kt client = new kt(webRequest);
			kZ reader = new kZ();
			try
			{
				try
				{
					response = reader.k(client, "GET");
				}
				catch (lj)
				{
					// Only a 404 is swallowed; other lj errors are rethrown after the finally
					// closes the client.
					flag = client.c() == 404;
					if (flag)
					{
						return;
					}
					throw;
				}
			}
			finally
			{
				client.y();
			}
			av output = new av(dzd);
			koC paths = new koC();
			// Because this koC is empty, no values outside the arguments array are copied.
			output.D(response, paths, "/json/arguments", true);
		}
	}
}
