/*
 * Builds authenticated HTTP requests for the Dropbox API from a connection's token and settings. G
 * is the entry point. When team resources are enabled, G calls O, which looks up the account's
 * root namespace id and stores it on the connection service so later requests reuse it.
 */
namespace rxo220u
{
	internal sealed class StI
	{
		private StI()
		{
		}

		// Creates an authenticated connector with the default headers.
		public static SB G(Seh conn, bool bDownload)
		{
			SB req = new SB(conn.j());

			string token = conn.K("token");
			if (token == null)
				throw new Af("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");

			req.dI("Bearer " + token);

			// Download requests get a fixed download URL and ly(10000000). Other requests are
			// marked as JSON, and the caller must set their URL.
			if (bDownload)
			{
				req.ly(10000000);
				req.lx("https://content.dropboxapi.com/2/files/download");
			}
			else
			{
				req.dW("application/json");
			}

			// Mappings component to parse API Error responses
			clp<string, string[]> errorMappings = new clp<string, string[]>();
			errorMappings.HJ("errorcodepath", new string[] { "/json/error/.tag", "/json/error/path/.tag" });
			errorMappings.HJ("errormessagepath", new string[] { "/json/error_summary" });
			req.dR(errorMappings);

			// G has already thrown if the token is missing, so here O always has a token and
			// either returns the stored id or performs the lookup.
			if (pO.QH(conn.K("IncludeTeamResources"), false))
				req.q("Dropbox-API-Path-Root", "{\".tag\": \"namespace_id\", \"namespace_id\": \"" + O(conn) + "\"}");

			return req;
		}

		public static string O(Seh connection)
		{
			cef p_conn = connection.x();
			tB connService = (tB)p_conn.kX("connection");

			string teamNamespaceID = ((string)IV.mV(connService.ON(), "TeamNamespaceID"));
			if (pO.YF(teamNamespaceID) && !pO.YF(connection.K("token")))
			{
				SB req = new SB(connection.j());
				req.lx("https://api.dropboxapi.com/2/users/get_current_account");
				req.dI("Bearer " + connection.K("token"));
				req.dW("");

				Sc jsonProcessor = new Sc();
				string getUserMetadataResult = jsonProcessor.E(new ct(req), "POST");
				cB parser = new cB();
				parser.b(true);
				parser.A(getUserMetadataResult);
				parser.V();
				parser.n("/json/root_info/root_namespace_id");
				teamNamespaceID = pO.bw(parser.g(), true);
				// An empty id throws before anything is stored, so a later call repeats the
				// lookup.
				if (pO.YF(teamNamespaceID))
				{
					throw new Af("500", "Unable to obtain team namespace id!");
				}

				IV.R(connService.ON(), "TeamNamespaceID", teamNamespaceID);
			}

			return teamNamespaceID;
		}
	}
}
