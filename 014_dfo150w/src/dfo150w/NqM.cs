/*
 * Runs a connection test by sending a fixed XML POST body, which asks for page 1 with 10 clients
 * per page, through a new NvA after Nqt.r has worked on the settings.
 */
namespace dfo150w {
	internal class NqM : Nqd, kd {
		public string AP() {
			string info = "";
			return info;
		}

		public void RA(NAM call) {
			Njk service = (Njk)call.LO("language.service");
			this.connection = service.xI("_connection");
			this.i = call;
			NLP settings = call.xL();
			settings.AO("contenttype", "application/xml");
			settings.AO("method", "POST");
			Nqt.r(call, settings);
			settings.AO("data", "<?xml version=\"1.0\" encoding=\"utf-8\"?><request method=\"client.list\"><page>1</page><per_page>10</per_page></request>");
			call.jI((kd)new NvA(), settings);
		}

		private NLP connection;
	}
}
