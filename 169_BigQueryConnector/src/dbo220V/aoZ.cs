/*
 * Fetches one job by id with a GET, adding a location parameter when a region is given. It copies
 * the reply's job id and location into the JobId and Region columns, reading from the document
 * root.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;

namespace dbo220V
{
	internal class aoZ : aoF, dl
	{
		public string uT()
		{
			string result = "";
			return result;
		}

		public void VX(kqR parameters)
		{
			dzd = parameters;
			this.t();
			string projectId = Uv.Cs((string)dzd.ee("BillingProjectId"), "");
			dzf = Uv.Cs((string)dzd.ee("JobId"), "");
			dzg = Uv.Cs((string)dzd.ee("Region"), "");
			// JobId is required and is checked before any request is made; the project id is not
			// checked.
			bool flag = Uv.QK(dzf);
			if (flag)
			{
				throw new lj("GoogleBigQuery", "JobId required to retrieve a job");
			}
			kop path = new kop().nC(Uv.oQ(projectId)).nC("/jobs/").nC(Uv.oQ(dzf));
			flag = Uv.QK(dzg);
			if (!flag)
			{
				path.nC("?location=").nC(Uv.oQ(dzg));
			}
			aw webRequest = this.o(path.ToString(), null);
			kt client = new kt(webRequest);
			kZ reader = new kZ();
			av output = new av(dzd);
			string response = "";
			try
			{
				response = reader.k(client, "GET");
			}
			finally
			{
				client.y();
			}
			koC paths = new koC();
			paths.M("/json/jobReference/jobId", "JobId");
			paths.M("/json/jobReference/location", "Region");
			output.D(response, paths, "/", true);
		}
	}
}
