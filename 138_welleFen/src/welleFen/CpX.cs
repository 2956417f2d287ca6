/*
 * Holds one engine's settings text, location, resource set, cache and provider, and turns each
 * incoming request into a Cpl context wrapped in a CRX. u(writer, response, request) builds that
 * context and copies the parsed settings into its N object. o and u(request, source) later refill
 * the context's _input item, rerun format parsing with SV and update _meta. Static registries pair
 * script types with handler arrays by index.
 */
using System.Collections;
using System.Collections.Generic;
namespace welleFen {
		sealed class CpX {
		private string settings = null;
		private string location = null;
		private CHF cache = null;
		private Cii resources = null;
		private string serialNumber = "INVALID_UNDEFINED_SNO";
		private CHp provider = null;
		private Gm monitor = null;
		private static void UpdateMeta(Cpl context) { CyC item = context.b(); string text = CUN.y(item); CyC meta = context.C("_meta"); meta.wz("rss:link", CUN.F() + "?@html"); context.N.i = text; }
		/// <summary>
		/// A null settings text becomes empty, so W() and the Cda parse in u never see null.
		/// </summary>
		public CpX(string settingsText, string locationPath) { if (settingsText == null) { settings = "";
				} else { settings = settingsText; }
				location = locationPath;resources = new Cii(this);cache = new CHF(resources);provider = new Cdi(location, cache); }
		public CHp F() {
			CHp result = provider;
			return result; }
		public string W() {
			string result = settings;
			return result; }
		public CHF C() {
			CHF result = cache;
			return result; }
		public Cii D() {
			Cii result = resources;
			return result; }
		/// <summary>
		/// _input is cleared with VX("*") first, so only the values passed here remain; SV then
		/// reads the new input.
		/// </summary>
		public void o(CRl request, Hashtable values) { Cpl context = ((CRX)request).u();CyC input = context.C("_input");input.VX("*");if (values != null) { foreach (string key in values.Keys) {
					string name = key;
				// Keys for which CUN.At returns null are converted with CEt.Kb before use.
				if (CUN.At(key)== null) {
					name = CEt.Kb(key);
					}
				object value = values[key];
				if (value is string) {
					input.wO(name, (string)value);
					} else if (value is IEnumerable<string>) {
					IEnumerable<string> list = (IEnumerable<string>)value;
					foreach (string entry in list) {
						input.wO(name + "#", entry);
						}
					} } } context.SV(); UpdateMeta(context); }
		public void u(CRl request, Cpt source) { Cpl context = ((CRX)request).u();CyC input = context.C("_input");input.VX("*");CyC item = ((CpG)source).b();input.wN(item, false);context.SV(); UpdateMeta(context); }
		/// <summary>
		/// A setting is copied only when Cda returns it non-null; otherwise N keeps its own value.
		/// The license object's m() runs only when CdE.I() returns one.
		/// </summary>
		public CRl u(CHd writer, CRy response, CRy request) { Cpl context = null; context = new Cpl(this, writer, response, request); Cpw license = CdE.I();if (license != null) { license.m(); }context.N.bgd = location;Cda config;config = new Cda(settings); string value;value = config.C("proxy_server");if(value != null) {context.N.b = value; }value = config.C("proxy_port");if(value != null) {context.N.d = value; }value = config.C("proxy_user");if(value != null) {context.N.m = value; }value = config.C("proxy_password");if(value != null) {context.N.H = value; }value = config.C("proxy_ssl");if(value != null) {context.N.bgc = value; }value = config.C("");if(value != null) {context.N.p = value; }value = config.C("proxy_auto");if(value != null) {context.N.w = value; }value = config.C("logoperation");if(value != null) {context.N.V = value; }context.N.c = settings;context.N.bgb = serialNumber;CRl result;result = new CRX(context);return result; }
		/// <summary>
		/// After the first call resources is null, so repeated calls skip j(). The finalizer also
		/// calls this and ignores any exception.
		/// </summary>
		public void v() { if (resources != null) {
					resources.j();
				}
			resources = null;cache = null; }
		~CpX() { try { v(); } catch {}; }
		public Gm I() {
			Gm result = monitor;
			return result; }
		public void u(Gm value) { monitor = value; }
		public static int r(Vp script) {
			// Compares exact runtime types and keeps overwriting index, so the last match wins:
			// matches at 0 and 2 give 2, and no match gives -1.
			int index = -1;for (int i = 0; i < registeredScripts.b(); ++i) { Vp entry = (Vp)registeredScripts.n(i); if (script.GetType() == entry.GetType()) { index = i; } }
			int result = index; return result; }
		/// <summary>
		/// Returns null for index -1, and an empty array when the stored entry is null.
		/// </summary>
		public static Cpt[] W(int index) { Cpt[] handlers = null; if (index != -1) { handlers = (Cpt[])registeredHandlers.n(index); if (handlers == null) { handlers = new Cpt[0]; } }
			Cpt[] result = handlers; return result; }
		/// <summary>
		/// Records the handler in pendingHandlers at the given index; W reads registeredHandlers
		/// instead.
		/// </summary>
		public static void K(Cpt handler, int index) { pendingHandlers.a(index, handler); }

		public static bool Q = false;
		public static string x = ".NET";
		private static Cid registeredScripts = new Cid(); private static Cid registeredHandlers = new Cid(); private static Cid pendingHandlers = new Cid();
		} }
