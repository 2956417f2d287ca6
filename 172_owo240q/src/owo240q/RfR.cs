/*
 * Implements the "script" keyword of a parsed template tree. The constructor reads the element's
 * attributes, and jt sorts each child node into handlers, info, cache, allow directives, a finally
 * block, nested scripts or per-language script blocks. At run time jW either hands off to a lone
 * nested script or calls the static q. That method registers info, enforces allow directives and
 * the method and operation filters, and answers info requests. It then runs the children or calls
 * an external-language entry point, wrapped by the cache and the finally step. jd emits equivalent
 * code for three generator kinds, and K pushes the file name into the cache and the directives.
 */
using System;
using System.Dynamic;
using System.Web;
namespace owo240q {
	internal sealed class RfR : Rmu, Rmh {
		private RNB node;
		private string keywordName = null;
		private RmT cache = null;
		private Rfz handlers = new Rfz();
		private Ruf scriptBlocks = new Ruf();
		/// <summary>
		/// Starts true; q sets it false when it has to synthesize info, which also skips the input
		/// and property binding further down.
		/// </summary>
		private bool infoDeclared = true;
		/// <summary>
		/// The value "*" turns off the operation filter in q; any other value must equal fileName
		/// for a nested script to run.
		/// </summary>
		public string dwb = "*";
		private string scriptCode = null;
		/// <summary>
		/// Nested scripts collected by jt; their method attributes are joined into the info's
		/// method list.
		/// </summary>
		public Rfz dwc = new Rfz();
		/// <summary>
		/// Language of the body. When null, q runs the child keywords directly; otherwise it builds
		/// source text and calls an entry point.
		/// </summary>
		public string h = null;
		private Rfz allowDirectives = new Rfz();
		private string methods = null;
		private RGQ info = null;
		private RGB finallyBlock = null;
		private string fileName = null;
		private string label = null;
		private RRs execHandler = null;
		private RRs finallyHandler = null;
		private RRD exceptionHandler = null;

		internal static ROR dvw = new ROR("script", "rsb:script", "api:script", "arc:script", new string[0]);

		public RfR() {
			keywordName = dvw.b("");
		}

		public RfR(RNB b) {
			node = b;
			keywordName = dvw.P(b);
			fileName = node.dpj.dov;
			// A script with a parent node is accepted only when that parent's keyword is itself an
			// RfR; any other parent throws.
			if (node.c() != null) {
				ROm.h(node.c());
				if (!(node.c().dpi is RfR)) {
					throw new Rmk(this.eW(), this.eW() + " can not be used here.", node);
				}
			}
			RuR attributes = node.P.X();
			while (attributes.Od()) {
				RRY attribute = (RRY)attributes.OW();
				string name = attribute.Y();
				string value = attribute.u();
				if (Rui.R(name, "method")) {
					methods = value.ToLower();
				} else if (name.StartsWith("lang")) {
					h = value;
				} else if (name.Equals("js")) {
					scriptCode = value;
					h = "js";
				} else if (name.StartsWith("python")) {
					scriptCode = value;
					h = name;
				} else if (Rui.R(name, "operation")) {
					dwb = value;
				} else {
					// Any attribute not matched above rejects the whole element.
					throw new Rmk(this.eW(), "Unknown attribute \"" + name + "\".", node);
				}
			}
		}

		/// <summary>
		/// Accepts a directive only when its dvq is 0. The boolean result lets jt attach the node
		/// only for accepted directives.
		/// </summary>
		public bool u(Rfm b) {
			if (b.dvq != 0) {
				return false;
			}
			allowDirectives.E(b);
			return true;
		}

		/// <summary>
		/// When this script has no info and exactly one nested script child, execution passes
		/// straight to that child. Otherwise b.i and b.L bracket the run, with L in finally so it
		/// also runs when q throws. An fL is reported to b.a before it is rethrown.
		/// </summary>
		public void jW(RGs b) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.jW(b);
				return;
			}
			b.JV(node.t);
			b.i(this);
			try {
				try {
					q(this, b);
				} catch (fL ex) {
					b.a((Rmu)this, ex);
					throw;
				}
			} finally {
				b.L(this);
			}
		}

		public static void q(RfR b, RGs d) {
			// Without a declared info, one is built from the file name. Marking infoDeclared false
			// makes the later input binding be skipped.
			if (b.info == null) {
				b.info = new RGQ(b.eW(), RBD.Ja(b.fileName));
				b.info.dry = true;
				b.infoDeclared = false;
			}
			if (b.info.drq == null || b.info.drq.Equals("")) {
				b.info.drq = RBD.Ja(b.fileName);
			}
			// The info is stored under the file key only when nothing is stored there yet, so the
			// first registration wins.
			if (d.dsg.dgy.h(RBD.Ja(b.fileName)) == null) {
				d.dsg.dgy.P(RBD.Ja(b.fileName), b.info);
			}

			// Access is open only when there are no directives. Otherwise the first directive
			// whose b(d) is true grants access. deniedMessage keeps the last non-empty message
			// among those checked before a match; for example, a denial saying "x" followed by one
			// with no message still reports "x".
			bool allowed = true;
			bool everyDirectiveOpen = true;
			if (b.allowDirectives.o() > 0) {
				allowed = false;
			}
			string deniedMessage = "";
			RuR directives = b.allowDirectives.X();
			while (directives.Od()) {
				Rfm directive = (Rfm)directives.OW();
				if (directive.b(d)) {
					allowed = true;
					break;
				}
				if (!RBD.a(directive.w())) {
					deniedMessage = directive.w();
				}
			}
			// A second pass finds whether any directive has dvp false. With no directives
			// everyDirectiveOpen stays true.
			directives = b.allowDirectives.X();
			while (directives.Od()) {
				Rfm directive = (Rfm)directives.OW();
				if (!directive.dvp) {
					everyDirectiveOpen = false;
					break;
				}
			}

			RGR httpContext = RfT.m();
			// With a response available: if r() is set and J() holds, the status becomes 403.
			// Otherwise the status becomes 418 unless it is already 400 or above and not 401, so a
			// 404 is kept but a 401 is replaced. Without a response a plain Rmk is thrown.
			if (!allowed) {
				if (httpContext != null && httpContext.p() != null) {
					if (httpContext.r() != null && httpContext.J()) {
						httpContext.p().q(403, "Forbidden.");
						throw new Rmk(ROR.P(b.eW(), "restrict"), "User [" + (RBD.a(httpContext.r()) ? "No User" : httpContext.r()) + "] is not allowed to access to this resource. " + deniedMessage, b.node);
					}
					if (!(httpContext.p().J() >= 400 && httpContext.p().J() != 401)) {
						httpContext.p().q(418, "Access denied. " + deniedMessage);
					}
					throw new RRT(new Rmk(ROR.P(b.eW(), "restrict"), "Authentication is required for access to this resource. " + deniedMessage, b.node));
				}
				throw new Rmk(ROR.P(b.eW(), "restrict"), "This user is not allowed access to the requested resource." + deniedMessage, b.node);
			}
			// When some directive is not open and the requested path, lowercased, names this very
			// file, the status becomes 401. Execution then continues past this block.
			if (!everyDirectiveOpen) {
				string requested = "";
				if (httpContext != null && httpContext.l() != null) {
					requested = RBD.Ja(httpContext.l().h()).ToLower();
					if (RBD.Ja(b.fileName.ToLower()).Equals(requested)) {
						httpContext.p().q(401, "Access denied");
						httpContext.p().a();
					}
				}
			}

			string requestMethod = d.N().P("");
			// The request method is compared with every comma-separated entry in methods. If none
			// matches, q returns without running anything and without the finally step.
			if (b.methods != null && requestMethod != null) {
				string[] allowedMethods = RNG.R(b.methods, ",", true, false);
				bool matched = false;
				for (int i = 0; i < allowedMethods.Length; i++) {
					if (JQ.IA(allowedMethods[i], requestMethod)) {
						matched = true;
					}
				}
				if (!matched) {
					return;
				}
			}

			// Fills the info's method list from the nested scripts. For example, children with
			// "get" and "post,put" give "get, post,put".
			if (JQ.Wx(b.info.G())) {
				string joined = "";
				for (int i = 0; i < b.dwc.o(); i++) {
					RfR child = (RfR)b.dwc.o(i);
					if (child.methods != null && !child.methods.Equals("")) {
						if (!joined.Equals("")) {
							joined += ", ";
						}
						joined += child.methods;
					}
				}
				b.info.Y(joined);
			}

			// Under a parent that is not the connector keyword, a script whose operation is
			// neither "*" nor its own file name is skipped.
			if (b.node != null && b.node.c() != null && !b.node.c().q().Equals(ROR.P(b.eW(), "connector")) && !b.dwb.Equals("*") && !b.fileName.Equals(b.dwb)) {
				return;
			}

			if (d.dsg.P != null && d.dsg.P.Equals("info")) {
				if (b.info != null) {
					b.info.R(d);
				} else {
					string format = d.dsg.W;
					if (format != null && (format.Equals("iqy") || format.Equals("wsdl"))) {
						RGQ scriptInfo = new RGQ(b.eW(), "rsbscript");
						scriptInfo.R(d);
					} else {
						throw new Rmk(b.eW(), "Info is not available for the called operation.", b.node);
					}
				}
				// Clearing P ends the info request, so later scripts do not write info again.
				d.dsg.P = null;
				return;
			}

			try {
				// On a cache hit q returns early. The finally clause still calls J(d), but cache.S
				// is not called.
				if (b.cache != null) {
					b.cache.jW(d);
					if (b.cache.m()) {
						return;
					}
				}
				// Files ending in .rsd or .rsc bind items through info.R, and others through
				// info.J. The drp/x name-value pairs are then copied into the properties, walking
				// from the last index down to 0.
				if (b.infoDeclared) {
					RNu items;
					if (b.fileName != null && (b.fileName.EndsWith(".rsd") || b.fileName.EndsWith(".rsc"))) {
						items = b.info.R(d.K(), d);
					} else {
						items = b.info.J(d.K(), d);
					}
					RNu input = d.JT("_input");
					RNu properties = d.N();
					int index = b.info.drp.o() - 1;
					while (index >= 0 && index < b.info.drp.o()) {
						string name = (string)b.info.drp.o(index);
						string value = (string)b.info.x.o(index);
						properties.tx(name, value);
						index--;
					}
					// When AG().s is set, "_input" is cleared before the new items are added,
					// instead of being appended to.
					if (d.AG().s) {
						input.jU(null);
						input.ek();
					}
					input.jy(items);
				}
				// Rma is swallowed silently. An fL goes to the exception handlers and is rethrown
				// if none handles it. Any other exception is wrapped as an fL tagged "system" and
				// treated the same way.
				if (b.h == null) {
					try {
						b.q(d);
					} catch (Rma) {
					} catch (fL ex) {
						if (!b.w(ex, d)) {
							throw;
						}
					} catch (Exception ex) {
						fL wrapped = new fL("system", RRv.T(ex));
						if (!b.w(wrapped, d)) {
							throw wrapped;
						}
					}
				} else {
					if (b.node == null) {
						throw new fL(b.eW(), "Compiled script doesn't support language attribute.");
					}
					// A language without a dot gets "Execute" appended: "js" becomes "jsExecute",
					// while "mod.run" is used as is.
					string entryPoint = b.h;
					if (b.h.IndexOf('.') == -1) {
						entryPoint = b.h + "Execute";
					}
					// Source order is script blocks from the outermost ancestor inward, then
					// either the inline attribute code or the text of each text child.
					Ruv code = new Ruv();
					b.AppendScriptBlocks(code, b.h);
					Rfz children = b.node.a();
					if (b.scriptCode != null && !b.scriptCode.Equals("")) {
						code.xe(b.scriptCode);
					} else {
						RuR iterator = children.X();
						while (iterator.Od()) {
							RNB child = (RNB)iterator.OW();
							if (child.dpi is ROY) {
								ROY text = (ROY)child.dpi;
								text.duy = true;
								string content = ROY.w(text, null);
								code.xe(content);
							}
						}
					}
					// The entry point receives the source under the keyword name, the value of
					// dsg.x as "_rsbfile", the default prefix when info exists, and the current
					// output.
					RNu parameters = new RNu();
					parameters.tj(b.eW(), code.ToString());
					parameters.tj("_rsbfile", d.dsg.x);
					if (b.info != null) {
						parameters.tj(ROR.P(b.eW(), "defaultprefix"), b.info.S());
					}
					RNu output = d.N();
					parameters.jy(output);
					d.w(entryPoint, (RNu)null, (eOD)null, (RNu)null, parameters);
				}
				// The cache sees S(d, null) on success and S(d, ex) on failure before the
				// exception is rethrown.
				if (b.cache != null) {
					b.cache.S(d, null);
				}
			} catch (Exception ex) {
				if (b.cache != null) {
					b.cache.S(d, ex);
				}
				throw;
			} finally {
				b.J(d);
			}
		}

		/// <summary>
		/// A set execHandler replaces the child walk entirely. Otherwise each child keyword's jW
		/// runs in document order, and children without a keyword are skipped.
		/// </summary>
		protected internal void q(RGs b) {
			if (execHandler != null) {
				execHandler.Invoke(b);
				return;
			}
			if (node == null) {
				return;
			}
			RuR children = node.a().X();
			while (children.Od()) {
				RNB child = (RNB)children.OW();
				Rmu keyword = (Rmu)child.dpi;
				if (keyword != null) {
					keyword.jW(b);
				}
			}
		}

		/// <summary>
		/// finallyHandler takes precedence over a finally block, so at most one of the two runs.
		/// </summary>
		protected internal void J(RGs b) {
			if (finallyHandler != null) {
				finallyHandler.Invoke(b);
			} else if (finallyBlock != null) {
				finallyBlock.jW(b);
			}
		}

		/// <summary>
		/// A set exceptionHandler decides alone. Otherwise each handler is given the exception and
		/// run, stopping at the first that reports it handled. With no handlers the result is
		/// false.
		/// </summary>
		protected internal bool w(fL b, RGs d) {
			if (exceptionHandler != null) {
				return exceptionHandler.Invoke(b, d);
			}
			bool handled = false;
			for (int i = 0; i < handlers.o(); i++) {
				RmL handler = (RmL)handlers.o(i);
				handler.b(b);
				handler.jW(d);
				handled = handler.w();
				if (handled) {
					break;
				}
			}
			return handled;
		}

		/// <summary>
		/// Recursing into the parent before appending means ancestors' blocks come first in the
		/// source.
		/// </summary>
		private void AppendScriptBlocks(Ruv code, string language) {
			if (node.c() != null) {
				RNB parent = node.c();
				if (parent.dpi != null && parent.dpi is RfR) {
					RfR parentScript = (RfR)parent.dpi;
					parentScript.AppendScriptBlocks(code, language);
				}
			}
			if (scriptBlocks.h(language) != null) {
				code.xe((string)scriptBlocks.h(language));
			}
		}

		/// <summary>
		/// Returns the cache, looking through a lone nested script when this one has none.
		/// </summary>
		public RmT w() {
			if (node == null) {
				return null;
			}
			Rfz children = node.a();
			if (cache == null && children.o() == 1 && ((RNB)children.o(0)).dpi is RfR) {
				RfR single = (RfR)((RNB)children.o(0)).dpi;
				return single.w();
			}
			return cache;
		}

		/// <summary>
		/// Looks through a lone nested script the same way. Each call also registers every child's
		/// methods with info.f and rewrites the joined method list.
		/// </summary>
		public RGQ o() {
			if (node != null) {
				Rfz children = node.a();
				if (info == null && children.o() == 1 && ((RNB)children.o(0)).dpi is RfR) {
					RfR single = (RfR)((RNB)children.o(0)).dpi;
					return single.o();
				}
				if (info == null) {
					return info;
				}
				string joined = "";
				for (int i = 0; i < dwc.o(); i++) {
					RfR child = (RfR)dwc.o(i);
					if (child.methods != null && !child.methods.Equals("")) {
						if (!joined.Equals("")) {
							joined += ", ";
						}
						joined += child.methods;
						info.f(child.methods, child.node);
					}
				}
				info.Y(joined);
			}
			return info;
		}

		public string J() {
			return fileName;
		}

		/// <summary>
		/// Routes each parsed child by keyword type. Info, cache and finally may each appear once,
		/// and a repeat throws. Nested scripts go only into dwc, while script blocks are stored
		/// only by language.
		/// </summary>
		public void jt(RNB b) {
			if (b.dpi is RmL) {
				node.v(b);
				handlers.E(b.dpi);
			} else if (b.dpi is RGi) {
				if (info != null) {
					throw new Rmk(this.eW(), ROR.P(this.eW(), "info") + " can not be repeated within a " + this.eW() + " section.", node);
				}
				info = ((RGi)b.dpi).q();
				if (info != null && !(RBD.a(info.drv) && RBD.a(info.drw))) {
					// An info naming a drv or drw becomes an allow directive tied to the current
					// file name; K later updates that name.
					this.u(new Rfm(info.drv, info.drw, this.i()));
				}
				node.v(b);
			} else if (b.dpi is RfR) {
				RfR child = (RfR)b.dpi;
				dwc.E(child);
			} else if (b.dpi is RmT) {
				if (cache != null) {
					throw new Rmk(this.eW(), ROR.P(this.eW(), "cache") + " can not be repeated within a " + this.eW() + " section.", node);
				}
				cache = (RmT)b.dpi;
				node.v(b);
			} else if (b.dpi is Rfm) {
				if (this.u((Rfm)b.dpi)) {
					node.v(b);
				}
			} else if (b.dpi is RGB) {
				if (finallyBlock != null) {
					throw new Rmk(this.eW(), ROR.P(this.eW(), "finally") + " can not be repeated within a " + this.eW() + " section.", node);
				}
				finallyBlock = (RGB)b.dpi;
				node.v(b);
			} else if (b.dpi is RGX) {
				RGX block = (RGX)b.dpi;
				string language = block.q();
				if (language != null) {
					string text = block.w();
					if (text != null) {
						// Blocks of the same language are concatenated with no separator: "a" then
						// "b" gives "ab".
						if (scriptBlocks.ContainsKey(language)) {
							scriptBlocks.P(language, (string)scriptBlocks.h(language) + text);
						} else {
							scriptBlocks.P(language, text);
						}
					}
				}
			}
		}

		/// <summary>
		/// Yields the nested script only when this script has no info and exactly one child node,
		/// and that child is an RfR.
		/// </summary>
		private RfR FindSingleChild() {
			Rfz children = node.a();
			if (info == null && children.o() == 1 && ((RNB)children.o(0)).dpi is RfR) {
				return (RfR)((RNB)children.o(0)).dpi;
			}
			return null;
		}

		public string eW() {
			return keywordName;
		}

		/// <summary>
		/// Each of the three known generator types gets its own output. Any other generator only
		/// receives the keyword name.
		/// </summary>
		public void jd(RBX b) {
			if ((object)b is RBQ) {
				this.GenerateRoot((RBQ)(object)b);
			} else if ((object)b is RBW) {
				GenerateCSharp((RBW)(object)b);
			} else if ((object)b is RBi) {
				GenerateJava((RBi)(object)b);
			} else {
				b.G(this.eW());
			}
		}

		/// <summary>
		/// Writes the root constructor call. Unless the script has no children, handlers or finally
		/// block, the exec, processException and execFinally delegates follow inline; each missing
		/// one is written as null.
		/// </summary>
		private void GenerateRoot(RBQ b) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.GenerateRoot(b);
				return;
			}
			((RBX)b).w(this.eW()).b();
			// b.q returns the name of the variable holding the new root object, which the
			// following statements reference.
			string rootVariable = b.q("RSBRootKeyWord", new object[] { this.eW(), methods, h, scriptCode, dwb });
			Rfz children = node.a();
			if (children.o() > 0 || handlers.o() > 0 || finallyBlock != null) {
				b.J(1).q("/*@*/) {/*@*/").b().R();
				this.m(b, true);
				f(b, true);
				a(b, true);
				b.E().q("/*@*/}/*@*//*#)#*/");
			} else {
				b.J(1).q("/*#, null, null, null#*/)");
			}
			b.K();
			((RBX)b).q(rootVariable).q(".setFileBeingParsed(getFileBeingParsed())").K();
			((RBX)b).q(rootVariable).q(".setWorkingDirectory(getWorkingDirectory())").K();
			if (o() != null) {
				WriteInfo(b, rootVariable);
			}
			if (cache != null) {
				this.WriteCache(b, rootVariable);
			}
			if (allowDirectives.o() > 0) {
				this.WriteAllowDirectives(b, rootVariable);
			}
			((RBX)b).q("RSBRootKeyWord.Exec({0}, {1})", new string[] { rootVariable, b.T() }).K();
		}

		/// <summary>
		/// Wraps the body in a check against each listed method, upper-cased and joined with " ||
		/// ". For "get,post" that is one comparison for "GET" and one for "POST".
		/// </summary>
		private void GenerateCSharp(RBW b) {
			if (!JQ.Wx(methods)) {
				string[] methodList = Rui.w(methods, ",");
				if (methodList != null && methodList.Length > 0) {
					b.q("if (");
					for (int i = 0; i < methodList.Length; i++) {
						if (i > 0) {
							b.b().q(" || ");
						}
						b.q("Request.HttpMethod.Equals(\"" + methodList[i].ToUpper() + "\", StringComparison.InvariantCultureIgnoreCase)");
					}
					b.q(") {").b().R();
				}
			}
			this.J(b, true);
			if (!JQ.Wx(methods)) {
				b.E().q("}").b();
			}
		}

		private void GenerateJava(RBi b) {
			if (!JQ.Wx(methods)) {
				string[] methodList = Rui.w(methods, ",");
				if (methodList != null && methodList.Length > 0) {
					b.q("if (");
					for (int i = 0; i < methodList.Length; i++) {
						if (i > 0) {
							b.b().q(" || ");
						}
						b.q("request.getMethod().equalsIgnoreCase(\"" + methodList[i].ToUpper() + "\")");
					}
					b.q(") {").b().R();
				}
			}
			this.c(b, true);
			if (!JQ.Wx(methods)) {
				b.E().q("}").b();
			}
		}

		/// <summary>
		/// With d true the exec method is written as an inline delegate argument; with d false it
		/// is written as an override. With no children, only the d-true form writes anything, and
		/// that is a null.
		/// </summary>
		public void m(RBQ b, bool d) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.m(b, d);
				return;
			}
			Rfz children = node.a();
			if (children.o() > 0) {
				if (d) {
					((RBX)b).q("/*#, delegate#*//*@*/");
				} else {
					((RBX)b).q("/*#override#*/").b();
				}
				((RBX)b).q("protected void exec");
				if (d) {
					((RBX)b).q("/*@*/");
					b.m();
				}
				((RBX)b).q("(RSBIntContext ");
				b.S().q(") throws RSBException {").b().R();
				if (!d) {
					// PreventCSRF defaults to "true" when info exists, but is "false" when there
					// is no info, so no check is emitted then.
					string preventCsrf = info != null ? info.c("PreventCSRF", "true") : "false";
					if (Rui.R(preventCsrf, "true")) {
						((RBX)b).q("RSBHttpContext context = WebHttpContext.current();\n    if (context != null && ctx.eitem.executingScript.size() <= 1) {\n      RSBHttpRequest request = context.getRequest();\n      if (request != null) {\n        if (checkIsCSRF(request.getHeaderValue(\"referer\"), request.getHeaderValue(\"host\"))) {\n          RSBHttpResponse response = context.getResponse();\n          if (response != null) {\n            response.setStatusCode(403);\n          }\n          return;\n        }\n      }\n    }");
						b.b();
					}
				}
				RuR iterator = children.X();
				while (iterator.Od()) {
					RNB child = (RNB)iterator.OW();
					Rmu keyword = (Rmu)child.dpi;
					if (keyword != null) {
						keyword.jd(b);
					}
				}
				b.E().q("}").b().b();
				if (d) {
					b.o();
				}
			} else if (d) {
				((RBX)b).q("/*#, null#*/");
			}
		}

		/// <summary>
		/// With d false the children are wrapped in an Execute call carrying the file name and a
		/// delegate. With d true they are emitted inline.
		/// </summary>
		public void J(RBW b, bool d) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.J(b, d);
				return;
			}
			if (!d) {
				b.q(b.T()).q(".Execute(\"" + RBD.Ja(fileName) + "\", delegate(RSBContext ").q(b.m()).q(") {").b().R();
			}
			RuR iterator = node.a().X();
			while (iterator.Od()) {
				RNB child = (RNB)iterator.OW();
				Rmu keyword = (Rmu)child.dpi;
				if (keyword != null) {
					keyword.jd(b);
				}
			}
			if (!d) {
				b.o();
				b.E().q("})").K();
			}
		}

		/// <summary>
		/// Java counterpart of J(RBW, bool), using an anonymous RSBCallback in place of a delegate.
		/// </summary>
		public void c(RBi b, bool d) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.c(b, d);
				return;
			}
			if (!d) {
				b.q(b.T()).q(".execute(\"" + RBD.Ja(fileName) + "\", new RSBCallback() {").b().R();
				b.q("public void callback(RSBContext ").q(b.m()).q(") throws Exception {").b().R();
			}
			RuR iterator = node.a().X();
			while (iterator.Od()) {
				RNB child = (RNB)iterator.OW();
				Rmu keyword = (Rmu)child.dpi;
				if (keyword != null) {
					keyword.jd(b);
				}
			}
			if (!d) {
				b.o();
				b.E().q("}").b();
				b.E().q("})").K();
			}
		}

		/// <summary>
		/// Emits processException with caughtEx starting false and each handler's code between the
		/// OFFICE365 markers. The names "caughtEx" and "exr" are passed to b.a after the method.
		/// </summary>
		public void f(RBQ b, bool d) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.f(b, d);
				return;
			}
			if (handlers.o() > 0) {
				if (d) {
					((RBX)b).q("/*#, delegate#*//*@*/");
				} else {
					((RBX)b).q("/*#override#*/").b();
				}
				((RBX)b).q("protected boolean processException");
				if (d) {
					((RBX)b).q("/*@*/");
					b.m();
				}
				((RBX)b).q("(RSBException " + b.f("exr") + ", RSBIntContext ");
				b.S().q(") throws RSBException {").b().R();
				((RBX)b).q("boolean ").q(b.f("caughtEx")).q(" = false").K();
				((RBX)b).q("/*##if !OFFICE365#*/").b();
				for (int i = 0; i < handlers.o(); i++) {
					RmL handler = (RmL)handlers.o(i);
					handler.jd(b);
				}
				((RBX)b).q("/*##endif#*/").b();
				((RBX)b).q("return caughtEx").K();
				b.E().q("}").b().b();
				b.a("caughtEx");
				b.a("exr");
				if (d) {
					b.o();
				}
			} else if (d) {
				((RBX)b).q("/*#, null#*/");
			}
		}

		/// <summary>
		/// Emits execFinally only when a finally block exists, in the same delegate or override
		/// form as m.
		/// </summary>
		public void a(RBQ b, bool d) {
			RfR single = FindSingleChild();
			if (single != null) {
				single.a(b, d);
				return;
			}
			if (finallyBlock != null) {
				if (d) {
					((RBX)b).q("/*#, delegate#*//*@*/");
				} else {
					((RBX)b).q("/*#override#*/").b();
				}
				((RBX)b).q("protected void execFinally");
				if (d) {
					((RBX)b).q("/*@*/");
					b.m();
				}
				((RBX)b).q("(RSBIntContext ");
				b.S().q(") throws RSBException {").b().R();
				finallyBlock.jd(b);
				b.E().q("}").b().b();
				if (d) {
					b.o();
				}
			} else if (d) {
				((RBX)b).q("/*#, null#*/");
			}
		}

		/// <summary>
		/// Emits an RSBInfoImpl built from the info, loaded from its serialized string and given
		/// its method list, then attaches it to the root.
		/// </summary>
		private void WriteInfo(RBQ b, string rootVariable) {
			if (o() == null) {
				return;
			}
			string infoVariable = b.q("RSBInfoImpl", new object[] { info.K(), info.v() });
			b.K();
			((RBX)b).q(infoVariable).q(".setDefaultValidate(true)").K();
			((RBX)b).q(infoVariable).q(".deserializeFromString(").m(info.b()).q(")").K();
			((RBX)b).q(infoVariable).q(".setMethods(").m(info.G()).q(")").K();
			((RBX)b).q("{0}.setInfo({1})", new string[] { rootVariable, infoVariable }).K();
		}

		private void WriteCache(RBQ b, string rootVariable) {
			if (cache != null) {
				((RBX)b).q("{0}.setCache({1})", new string[] { rootVariable, cache.J(b) }).K();
			}
		}

		/// <summary>
		/// Emits one addAllowDirective call per stored directive, in insertion order.
		/// </summary>
		private void WriteAllowDirectives(RBQ b, string rootVariable) {
			RuR iterator = allowDirectives.X();
			while (iterator.Od()) {
				Rfm directive = (Rfm)iterator.OW();
				((RBX)b).q("{0}.addAllowDirective({1})", new string[] { rootVariable, directive.v(b) }).K();
			}
		}

		public void Y(string b) {
			label = b;
		}

		public string i() {
			return fileName;
		}

		/// <summary>
		/// Changing the file name also updates the cache and every allow directive, so directives
		/// created earlier in jt pick up the final name.
		/// </summary>
		public void K(string b) {
			fileName = b;
			if (cache != null) {
				cache.u(b);
			}
			if (allowDirectives != null) {
				for (int i = 0; i < allowDirectives.o(); i++) {
					Rfm directive = (Rfm)allowDirectives.T(i);
					directive.R(b);
				}
			}
		}
	}
}
