/*
 * Requests one page of the project list with a GET and writes each entry under /json/projects as a
 * row, copying the list-level kind, etag, next page token and total count into the List_ columns.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal class anF : aoF, dl
	{
		public string uT()
		{
			string result = "";
			return result;
		}

		public void VX(kqR parameters)
		{
			dzd = parameters;
			string pageToken = Uv.Cs((string)dzd.ee("pageToken"), "");
			// maxResults defaults to 1000, and pageToken is appended only when Uv.QK returns false
			// for it.
			string maxResults = Uv.Cs((string)dzd.ee("maxResults"), "1000");
			kop path = new kop().nC("?maxResults=").nC(Uv.oQ(maxResults));
			bool flag = Uv.QK(pageToken);
			if (!flag)
			{
				path.nC("&pageToken=").nC(Uv.oQ(pageToken));
			}
			aw webRequest = this.o(path.ToString(), null);
			kt client = new kt(webRequest);
			kZ reader = new kZ();
			string response = null;
			try
			{
				response = reader.k(client, "GET");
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
			output.D(response, paths, "/json/projects", true);
		}
	}
}
