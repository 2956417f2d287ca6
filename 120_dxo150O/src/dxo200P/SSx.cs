/*
 * Downloads one file's content from the Files API by FileId. It saves the content to DownloadPath
 * when that is given, and otherwise stores it in the FileData output. Only the Files schema is
 * accepted, and any failure, a 404 included, throws.
 */
using System.IO;
namespace dxo200P
{
	internal class SSx : SSO, DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		public void vM(RGR connection)
		{
			this.DN(connection);
			if (this.j != SSO.Rw.PSFiles)
			{
				throw new vx("Xero", "File downloading is only supported in the Files API");
			}
			string fileId = Fe.hD(connection.wU("FileId"), "");
			string downloadPath = Fe.hD(connection.wU("DownloadPath"), "");
			// An empty DownloadPath means the content is returned in FileData and not written to
			// disk.
			bool saveToFile = !Fe.Dq(downloadPath);
			if (Fe.Dq(fileId))
			{
				throw new vx("Xero", "A file ID must be provided to download from");
			}
			Rcx settings = connection.DF();
			settings.lx(connection.DS());
			this.De(settings);
			// The ID is passed through Fe.Dm before it goes into the URL.
			string url = "https://api.xero.com/files.xro/1.0/Files/" + Fe.Dm(fileId) + "/Content";
			RT request = new RT(settings);
			request.wo(url);
			request.g(this.h(url, "GET"));
			this.p(request, "DownloadFile", true);
			RG client = new RG(request);
			RN receiver = new RN();
			client.X(receiver);
			try
			{
				client.D();
				if (saveToFile)
				{
					Fe.f(connection, receiver.D(), downloadPath);
				}
				else
				{
					connection.Fb("FileData", Fe.Uw(receiver.D()));
				}
			}
			catch (vx ex)
			{
				// b is true, so a 404 for an unknown file throws and is not reported as success.
				this.b = true;
				this.Y(connection, ex, receiver.h(), client.b());
			}
			finally
			{
				client.e();
			}
			connection.Fb("Success", "true");
			connection.Dx();
		}
	}
}
