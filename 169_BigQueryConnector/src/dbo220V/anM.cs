/*
 * Streams the rows of one table with a GET on its data path instead of reading a whole reply. The
 * table id, plus the project and dataset resolved by aoF.q, must all be present, or the call
 * throws before any request is made. Optional paging and formatting values become query
 * parameters, and the reply is fed through this object, which is registered on the client.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal class anM : aoF, dl
	{
		public string uT()
		{
			string result = "";
			return result;
		}

		public void VX(kqR parameters)
		{
			dzd = parameters;
			string projectId = Uv.Cs((string)dzd.ee("DataProjectId"), "");
			string datasetId = Uv.Cs((string)dzd.ee("DatasetId"), "");
			string tableId = Uv.Cs((string)dzd.ee("TableId"), "");
			string pageToken = Uv.Cs((string)dzd.ee("pageToken"), "");
			string maxResults = Uv.Cs((string)dzd.ee("MaxResults"), "");
			string startIndex = Uv.Cs((string)dzd.ee("StartIndex"), "");
			string prettyPrint = Uv.Cs((string)dzd.ee("prettyPrint"), "");
			// Legacy SQL is assumed when UseLegacySQL is absent, and aoF.q receives that flag
			// along with the three ids.
			bool useLegacySql = Uv.Cj(dzd.ee("UseLegacySQL"), true);
			string[] array = aoF.q(projectId, datasetId, tableId, useLegacySql);
			projectId = array[0];
			datasetId = array[1];
			tableId = array[2];
			bool flag = Uv.QK(projectId);
			if (flag)
			{
				throw aog.D("GoogleBigQueryCore", "ProjectId must either be set in the connection or specified as the catalog of the table.", new object[0]);
			}
			flag = Uv.QK(datasetId);
			if (flag)
			{
				throw aog.D("GoogleBigQueryCore", "DatasetId must either be set in the connection or specified as the schema of the table.", new object[0]);
			}
			flag = Uv.QK(tableId);
			if (flag)
			{
				throw new lj("GoogleBigQuery", "TableId required to list table data");
			}
			kop path = new kop().nC(Uv.oQ(projectId)).nC("/datasets/").nC(Uv.oQ(datasetId)).nC("/tables/").nC(Uv.oQ(tableId)).nC("/data");
			this.p();
			flag = Uv.QK(pageToken);
			if (!flag)
			{
				this.dzn = false;
			}
			// Starts false so that the first appended parameter gets ? and later ones get &.
			// Example: MaxResults 500 and StartIndex 20 give /data?maxResults=500&startIndex=20.
			// MaxResults has no default here.
			bool hasQuery = false;
			flag = Uv.QK(maxResults);
			if (!flag)
			{
				path.nC(hasQuery ? "&" : "?").nC("maxResults=").nC(Uv.oQ(maxResults));
				hasQuery = true;
			}
			flag = Uv.QK(pageToken);
			if (!flag)
			{
				path.nC(hasQuery ? "&" : "?").nC("pageToken=").nC(Uv.oQ(pageToken));
				hasQuery = true;
			}
			flag = Uv.QK(startIndex);
			if (!flag)
			{
				path.nC(hasQuery ? "&" : "?").nC("startIndex=").nC(Uv.oQ(startIndex));
				hasQuery = true;
			}
			flag = Uv.QK(prettyPrint);
			if (!flag)
			{
				path.nC(hasQuery ? "&" : "?").nC("prettyPrint=").nC(Uv.oQ(prettyPrint));
				hasQuery = true;
			}
			aw webRequest = this.o(path.ToString(), null);
			kt client = new kt(webRequest);
			client.q(this);
			E(this, false, false);
			try
			{
				client.r();
				this.w();
				// A non-null S is thrown only after r and w return, and the finally still closes
				// the client.
				flag = this.S != null;
				if (flag)
				{
					throw this.S;
				}
			}
			finally
			{
				client.y();
			}
		}
	}
}
