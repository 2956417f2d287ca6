/*
 * Performs one HTTP request described by context entries and streams the JSON response into a
 * parser. NX sets headers, authentication and the parser, sends by requesttype, and releases the
 * request in finally. Body chunks arrive through k and the Content-Type header through Fw. Errors
 * raised while streaming are stored and rethrown after the request, and W turns failures into
 * typed errors by HTTP status.
 */
using System;
using System.Data.Common;

namespace eo230H
{
	internal class MFX : Ai, Mo, MW
	{
		public readonly string a = "application/json";
		public readonly string y = "application/vnd.oracle.adf.resourceitem+json";
		private op parser = null;
		private Mj request = null;
		private Exception pendingError = null;
		internal static byte[] qh;
		private hZ chunk = new hZ();
		private hZ responsePreview = new hZ();

		public void NX(qir context) {
			Wy settings = new Wy(context.BO(), Xi.dU(context));
			request = new Mj(settings);
			request.G(this);
			settings.S(a);
			settings.R("Basic " + Kv.PH(context.UT("username") + ":" + context.UT("password")));
			settings.dJ("Charset=utf-8");

			string requestType = context.UT("requesttype");
			request.W(context.UT("postdata"));
			parser = new op(context);
			parser.K(true);
			parser.x(true);

			// evaluate any other repeat element directives (subrepeatelement really refers to flattened fields via many2many tables)
			int subCount = context.Uc("subrepeatelement");
			if (subCount > 0) {
				Ubq<string> subElements = new Ubq<string>();
				for (int index = 0; index < subCount; index++) {
					subElements.Add(context.Ma("subrepeatelement", index));
				}
				parser.G(subElements);
			}
			parser.d(BuildGlobals(context), context.UT("repeatElementXpath"), true);

			// Only GET, POST, DELETE and PATCH issue a call; any other requesttype sends nothing
			// and goes on to parser.S().
			try {
				if (requestType.Equals("GET")) {
					settings.dI(a);
					request.W();
				}
				else if (requestType.Equals("POST")) {
					string contentType = context.UT("content-type");
					if (!Kv.Qy(contentType)) {
						settings.dI(contentType);
					}
					else {
						settings.dI(y);
					}
					request.o();
				}
				else if (requestType.Equals("DELETE")) {
					settings.dI(a);
					request.h();
				}
				else if (requestType.Equals("PATCH")) {
					settings.dI(y);
					request.G();
				}
			}
			catch (GX error) {
				// Kh errors propagate unchanged; other GX errors go to W with the buffered start
				// of the response body.
				if (error is Kh) {
					throw;
				}
				string response = responsePreview.b();
				this.W(error, response);
			}
			finally {
				request.K();
			}

			// Exceptions captured in k surface here: yqU ones are ignored, and non-GX ones are
			// wrapped in a 500 GX.
			if (pendingError != null && !(pendingError is yqU))
			{
				if (pendingError is GX)
				{
					throw (GX)pendingError;
				}
				throw new GX("500", Kv.oa(pendingError));
			}

			parser.S();
		}

		public void W(Exception error, string response) {
			// A non-success status with a body wins over the specific cases: a 404 that returned
			// text becomes GX ExecuteRequest with that text, not UoX.
			if (!IsSuccessStatus(request.l()) && !Kv.Qy(response))
			{
				throw new GX("ExecuteRequest", response);
			}
			if (error != null)
			{
				if (request.l() == 404)
				{
					throw new UoX("The resource was not found");
				}
				if (request.l() == 500)
				{
					throw new Kh(Kv.oa(error));
				}
				if (error is GX)
				{
					throw (GX)error;
				}
				throw new GX("ExecuteRequest", Kv.oa(error));
			}
		}

		private MMo BuildGlobals(qir context) {
			// load up the globals
			MMo globals = new MMo();
			// These pseudo-columns are what MFF.qi reads to count items and continue paging.
			globals.m("/json/hasMore", "__hasmore__");
			globals.m("/json/count", "__count__");
			globals.m("/json/offset", "__offset__");

			for (int index = 0; index < context.Uc("elementmappath"); index++) {
				globals.m(context.Ma("elementmappath", index), context.Ma("elementmapname", index));
			}

			MMo result = globals;
			return result;
		}
		private bool IsSuccessStatus(int status)
		{
			if (status == 200 || status == 201 || status == 204 || status == 304)
			{
				return true;
			}
			return false;
		}

		public string qT()
		{
			string info = "";
			return info;
		}
		/// <summary>
		/// Of the callbacks from here on, only Fw and the four-argument k do anything.
		/// </summary>
		public void Fy(int code, string text) {
		}
		public void T(string name, int code, string text) {
		}
		public void FF(int code, string text) {
		}
		public void r(int code) {
		}
		public void Fv(int code, string text) {
		}
		public void Fw(string name, string value) {
			if (Kv.sy(name, "Content-Type")) {
				parser.J(value);
			}
		}
		public void U(int code, string text, string detail) {
		}
		public void Fk(string name, bool[] flags) {
		}
		public void v(string first, string second, string third, string fourth, string fifth, bool flag) {
		}
		public void k(int eventType, long position, int size, byte[] data) {
			if (eventType == 1) {
				try {
					this.chunk.b(data);
					// Chunks join responsePreview only while its o() is under 1024, so later
					// chunks are left out of the text W can report.
					if (responsePreview.o() < 1024) {
						responsePreview.Q(this.chunk);
					}
					parser.f(this.chunk.b());
				}
				catch (Exception ex) {
					// Parser errors are stored instead of thrown, for NX to check after the
					// request.
					pendingError = ex;
				}
			}
		}
		public void Fy(int count) {
		}
		public void k(byte[] data, string first, string second, string third, bool[] flags) {
		}
		public void D(string name, int code, string text) {
		}
		public void z(string text) {
		}


	}
}
