/*
 * Holds the state of one request: a table of named items reached through y(), stacks for the
 * current item, output, meta and writer, and the format settings in N. The constructor registers
 * the built-in items and pushes _output, _meta and the given writer as the first stack entries.
 * Run pushes a script's item, output, meta and writer before running it and pops them afterwards.
 * SV turns "@" names in _input into settings on N, and P creates a child context over the same
 * engine.
 */
using System;
namespace welleFen {
		sealed class Cpl {
		private CpX engine = null;
		internal Cmw w = new Cmw();
		internal CUl Q = null;
		internal string blt = "\n";
		public CUV N = new CUV();
		internal Cmw blu = new Cmw();
		internal int blw = 0;
		internal bool E = false;
		internal bool blz = false;
		public CRy X = null;
		public CHF bmb = null;
		internal string J = "";
		internal CRy c = null;
		internal Cii S = null;
		Cmm itemStack; internal Cmw blv; Cmm outputStack; Cmm metaStack; 
			Cmm writerStack; 
			internal Fennevel bma; internal Cmm bmc; internal CHp F; internal Cmw bmd = new Cmw();
		/// <summary>
		/// bmc starts with a null entry, so bmc.K() in g(name, ...) has a value before anything is
		/// pushed. _input is created before _output so VR can link the output to it.
		/// InitializeChain runs last because it needs F and the engine.
		/// </summary>
		public Cpl(CpX owner, CFB writer, CRy response, CRy request) { engine = owner; bmb = owner.C(); F = owner.F();S = owner.D(); bma = new Fennevel(); QI(request); X = response; blv = new Cmw(); itemStack = new Cmm(); outputStack = new Cmm(); metaStack = new Cmm(); writerStack = new Cmm();bmc = new Cmm(); bmc.g(null); 
								 
								CyC input = C("_input"); 
								y().b ("_input", input);CyC meta = C("_meta");CyC output = C("_output");output.VR(input); 
						y().b("_output", output);QA(output); 
						Qr(output);Qv(meta);writerStack.g(writer); CyC scope = new CHa(this);
						y().b("_", scope);CdE.I();Cyq args = new Cyq(this);
						y().b (Cyq.k, args); CyR about = new CyR(this);
						y().b("_about", about);
						Cyj contextItem = new Cyj(this);
						y().b("_context", contextItem);
						Cym events = new Cym(this);
						y().b (Cym.X, events);CyE rsb = new CyE(this); y().b("_rsb", rsb);InitializeChain(); }
		/// <summary>
		/// blu is keyed by CUN.v of the entry's F; r removes an entry only when that key is
		/// present.
		/// </summary>
		public void v(CFR entry) { 
			blu.b(CUN.v(entry.F), entry); }
		public void r(CFR entry) { 
			if (blu.j(CUN.v(entry.F)) != null) { this.blu.F(CUN.v(entry.F)); }
			}
		public void g(string name, CyC item, CFB writer, CyC output, CyC meta) { CRF script = CUN.y(this, (string)bmc.K(), name); Run(script, item, writer, output, meta, name); 
			}
		public void j(Vp source, CyC item, CFB writer, CyC output, CyC meta) { CRF script = new CHw(source); Run(script, item, writer, output, meta, CUN.x(source)); 
			}
		/// <summary>
		/// N.g is set only while still null, so nested runs keep the first name. The finally block
		/// pops exactly the stacks that were pushed, also when the script throws.
		/// </summary>
		private void Run(CRF script, CyC item, CFB writer, CyC output, CyC meta, string name) { try { if (item != null) { QA(item); }
				if (output != null) { Qr(output); }
				if (meta != null) { Qv(meta); }
				if (writer != null) { QQ(writer); }
				if (N.g == null) { N.g = name; }
				script.wh(this, true);
				} finally { if (item != null) { this.SS(); }
				if (output != null) { this.Sf(); }
				if (meta != null) { Sg(); }
				if (writer != null) { this.Sr(); } } }
		public CyC r() { CyC item = new CyC(); return item; }
		/// <summary>
		/// The CHq wrapping a CHm built from the provider and the engine monitor becomes N.L, which
		/// P() returns.
		/// </summary>
		private void InitializeChain() { 
			CHi inner = new CHm(F, engine.I());
					CHi chain = new CHq(inner, F);
		N.L = chain; }
		/// <summary>
		/// Names whose normalized key starts with '_' are never removed. A removed item's bjt is
		/// cleared, and a CRt from normalization is swallowed.
		/// </summary>
		public void o(string name) { try { string key = CUN.Ab(name);
					if(key[0] == '_') { return; }CyC item = (CyC)y().j(key);if (item != null) { y().F(key); item.bjt = ""; } } catch(CRt) {}; }
		public void e() { 
			if (Q != null) { Q.Q(this); }
			}
		public CFB W() { CFB writer = (CFB)writerStack.K(0); return writer; } public CyC T() { CyC item = (CyC)metaStack.K(0); return item; } public Cmw y() { Cmw items = blv; return items; } public CFy I(string name) { CFy result = bma.q(name, this); return result; } public Ks P(string name) { Ks result = bma.C(name, this); return result; } public object C(string className, string methodName, string[] args) { object result = null; System.Reflection.MethodInfo method; System.Reflection.ParameterInfo[] parameters; try { method = bma.A(className, methodName, args, this);parameters = method.GetParameters();if(parameters.Length == args.Length) { result = method.Invoke(null, args); } else if(parameters.Length == args.Length + 1) { object[] values = new object[parameters.Length];values[0] = new CRX(this);Cil.C(args, 0, values, 1, args.Length);result = method.Invoke(null, values); }
				} catch(Exception exc) { throw new CRt("rsb:invoke_function", "The function '" + className + "." + methodName + "' could not be found. The error was: " + Cjq.e(exc)); };return result; }
		/// <summary>
		/// D normalizes the name with CUN.Ab and refuses to create '_' names. C(name) uses the name
		/// as given with no such check, which is how the constructor makes _input, _output and
		/// _meta. b returns null instead of throwing CRt.
		/// </summary>
		public CyC g(string name) { CyC item = this.b(name); return item; } public CyC D(string name) { string key = CUN.Ab(name); CyC item = (CyC)y().j(key);if (item == null) { if (key[0] == '_') { throw new CRt("rsb:create_item", "Item names starting with the character '_' are reserved for internal items." + "Such items cannot be created."); }item = new CyC();y().b(key, item);item.bjt = key; } return item; } public CyC C(string name) { CyC item = (CyC)y().j(name);if (item == null) { item = new CyC();y().b(name, item);item.bjt = name; }return item; } public CFi u(string name) { CFi result = bma.T(name, this); return result; } public CyC b(string name) { try { string key = CUN.Ab(name); return (CyC)y().j(key); } catch(CRt) { return null; }; }
		public CyC M(string name) { CyC item = (CyC)y().j(name); return item; } public CHi P() { CHi chain = N.L; return chain; } public Vp x(string name) { Vp result = bma.W(name, this); return result; } public CRy u() { CRy result = this.Sl(); return result; }
		/// <summary>
		/// Tries prefix1, prefix2 and so on until M finds no item; for example, "row" with row1
		/// taken gives "row2". A null or empty prefix becomes "_default".
		/// </summary>
		public string Z(string prefix) { string name; if (prefix == null || prefix.Equals("")) { prefix = "_default"; }
				System.Threading.Monitor.Enter(this); try { int index = 1; do { name = (prefix + index++);
					 } while(this.M(name) != null);
					 } finally { System.Threading.Monitor.Exit(this); }; return name; }
		/// <summary>
		/// The child gets its own items and stacks but shares the parent's blu table. QJ returns
		/// null for a null or unknown service name.
		/// </summary>
		public Cpl P(CFB writer, CRy response, CRy request) { Cpl child = new Cpl(this.engine, writer, response, request); child.blu = blu; Cpl result = child; return result; } public object QJ(string name) { object service; if (name == null) { service = null; } else if(name.Equals("file.service")) { service = new CFU(this); } else if(name.Equals("language.service")) { service = new CFj(this); } else if(name.Equals("log.service")) { service = new CFN(this); } else if(name.Equals("event.service")) { service = new CUG(this); } else { service = null; }
			// The four pop methods return null instead of throwing when popping raises any
			// exception.
			return service; } public CFB n() { CFB writer = (CFB)writerStack.K(); return writer; } public CyC b() { CyC item = (CyC)itemStack.K(); return item; } public CyC K() { CyC item = (CyC)metaStack.K(); return item; } public CyC H() { CyC item = (CyC)outputStack.K(); return item; } public CFB Sr() { try { return (CFB)writerStack.I(); } catch(Exception) { return null; } } public CyC SS() { try { return (CyC)itemStack.I(); } catch(Exception) { return null; } } public CyC Sg() { try { return (CyC)metaStack.I(); } catch(Exception) { return null; } } public CyC Sf() { try { return (CyC)outputStack.I(); } catch(Exception) { return null; } }
		public void SV() { CyC input = this.C("_input");CyC meta = this.K();Cid names = input.P("*"); bool formatGiven = false; for(int j = 0; j < names.b(); j++) { string name = (string)names.D(j);string value = (string)input.wG(name, true).D(0); if(name.StartsWith("@")) {
					if(name.Equals("@format")) { formatGiven = true;name = ("@" + value);
						}
					if(name.Equals("@html")) { N.j = "html";
						} else if(name.Equals("@html-x")) { N.j = "html"; CUN.y("ex_non_rss", N);
						} else if(name.Equals("@info")) { N.a = "info";
						} else if(name.Equals("@x-http-method")) { string method = meta.wd("", false);if (method == null || Cma.W(method, "post") || Cma.W(method, "get")) { meta.wz("data:httpmethod", value.ToLower()); } } else if(name.Equals("@odata")) { N.j = "odata";
						} else if(name.Equals("@odataj")) { N.j = "odata_json";
						} else if(name.Equals("@infoxml")) { N.j = "infoxml";N.a = "info";
						} else if(name.Equals("@json")) { N.j = "json";
						} else if(name.Equals("@json-x")) { N.j = "json"; CUN.y("ex_non_rss", N);
						} else if(name.Equals("@jsonp") || name.Equals("@callback")) {
						// The callback name falls back from this value to the first callback
						// input, then the first jsonp input, then "jsonpResponse". Each step is
						// taken only while CUN.g holds for the current value.
						N.j = "jsonp";if(CUN.g(value)) { Cid values = input.wG("callback", true);if(values != null) { value = (string)values.D(0); } }if(CUN.g(value)) { Cid values = input.wG("jsonp", true);if(values != null) { value = (string)values.D(0); } }if(CUN.g(value)) { value = "jsonpResponse"; };N.T = value;
						} else if(name.Equals("@rss")) { N.j = "rss";
						} else if(name.Equals("@csv")) { N.j = "csv";
						} else if(name.Equals("@console")) { N.j = "console";
						} else if(name.Equals("@csv-x")) { N.j = "csv"; CUN.y("ex_non_rss", N);
						} else if(name.Equals("@tsv")) { N.j = "tsv";
						} else if(name.Equals("@tsv-x")) { N.j = "tsv"; CUN.y("ex_non_rss", N);
						} else if(name.Equals("@ctable")) { N.k = true;
						} else if(name.Equals("@infocon")) { N.a = "info"; N.j = "infocon";
						} else if(name.Equals("@igoogle")) {
						// Only the value "info" selects the gadget info format; any other value
						// just sets N.u.
						if(value.Equals("info")) { N.a = "info"; N.j = "googlegadgetinfo";
							} else { N.u = true; }
						} else if(name.Equals("@xls")) { N.j = "iqy";N.a = "info";
						} else if(name.Equals("@xls-x")) { N.j = "iqy";N.a = "info"; CUN.y("ex_non_rss", N);
						} else if(name.Equals("@atom")) { N.j = "atom";
						} else if(name.Equals("@csize")) { N.X = value;
						} else if(name.Equals("@soap")) { N.j = "soap";
						} else if(name.Equals("@fmtoptions")) { CUN.y(value, N);
						} else if(name.Equals("@wsdl")) { N.a = "info";N.j = "wsdl";
						} else if(name.StartsWith("@odata")) { N.j = "odata";
						} else if(name.StartsWith("@dsdefault")) { N.j = "dsdefault";
						} else if(name.Equals("@phone")) { N.j = "phone";
						} else if(name.Equals("@phoneinfo")) { N.j = "phoneinfo";N.a = "info";
						} else if(name.Equals("@" + CUE.V)) { N.s = value;
						} else if(formatGiven) { N.j = value;
						} else if(name.StartsWith("@ns:")) {
						// @ns: names get "xml" prepended to the Cma.o part before CUa.g parses
						// them, unlike the @xmlns: branch below. The namespace is added to _input
						// only when CUa yields F.
						CUa ns = new CUa();ns.g("xml" + Cma.o(name, 1) + "=" + value);if(ns.F != null) { input.Yk(ns.F, ns.C); }
						} else if(name.StartsWith("@xmlns:")) {
						CUa ns = new CUa();ns.g(Cma.o(name, 1) + "=" + value);if(ns.F != null) { input.Yk(ns.F, ns.C); }
					} else { input.wz(name, (Cid)null); } } } }
		public void QQ(CFB writer) { writerStack.g(writer); }
		public void QA(CyC item) { 
			itemStack.g(item); }
		/// <summary>
		/// Qt writes the item through the writer returned by n(), while QY uses the writer at index
		/// 0, the index QS writes to and W() reads.
		/// </summary>
		public void Qt(CyC item) { CFB writer = n();writer.ww(this, item); }
		public void QY(CyC item) { CFB writer = (CFB)writerStack.K(0);writer.ww(this, item); }
		public void Qv(CyC item) { 
			metaStack.g(item); }
		public void Qr(CyC item) { 
			outputStack.g(item); }
		public void QS(CFB writer) {
			writerStack.g(writer, 0); }
		public void Qo(int value) {
			blw = value; }
		public void QI(CRy request) {
			c = request; }
		public CRy Sl() { CRy result = c; return result; }
		public CUV Se() { CUV result = N; return result; } } }
