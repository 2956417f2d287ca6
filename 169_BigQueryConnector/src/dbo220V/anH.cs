/*
 * Lists the routines of one dataset with a single paged GET, adding an optional page token and
 * filter to the query, and writes each entry under /json/routines as a row with the list-level
 * List_ columns. A 404 reply ends the call with no output rows.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal class anH : aoF, dl
	{
		public string uT()
		{
			string result = "";
			return result;
		}

		public void VX(kqR parameters)
		{
			dzd = parameters;
			this.N();
			this.j();
			string projectId = Uv.Cs((string)dzd.ee("DataProjectId"), "");
			string datasetId = Uv.Cs((string)dzd.ee("DatasetId"), "");
			string pageToken = Uv.Cs((string)dzd.ee("pageToken"), "");
			string maxResults = Uv.Cs((string)dzd.ee("maxResults"), "1000");
			string filter = (string)dzd.ee("filter");
			// Example: project p, dataset d and the default size give
			// p/datasets/d/routines?maxResults=1000, provided Uv.oQ leaves these values as they
			// are.
			kop path = new kop().nC(Uv.oQ(projectId)).nC("/datasets/").nC(Uv.oQ(datasetId)).nC("/routines?maxResults=").nC(Uv.oQ(maxResults));
			bool flag = Uv.QK(pageToken);
			if (!flag)
			{
				path.nC("&pageToken=").nC(Uv.oQ(pageToken));
			}
			flag = Uv.QK(filter);
			if (!flag)
			{
				path.nC("&filter=").nC(Uv.oQ(filter));
			}
			aw webRequest = this.o(path.ToString(), null);
			kt client = new kt(webRequest);
			kZ reader = new kZ();
			string response = null;
			try
			{
				try
				{
					response = reader.k(client, "GET");
				}
				catch (lj)
				{
					// Only a 404 status is absorbed and any other lj is rethrown; the finally
					// closes the client on both paths.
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
			paths.M("/json/kind", "List_Kind");
			paths.M("/json/etag", "List_Etag");
			paths.M("/json/nextPageToken", "List_NextPageToken");
			paths.M("/json/totalItems", "List_TotalItems");
			output.D(response, paths, "/json/routines", true);
		}
	}
}
