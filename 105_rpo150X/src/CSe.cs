/*
 * Presents details of the current script and template cache as an item with three attributes:
 * script, templateCacheFile and templateCacheKey. Reading script yields the current script's path,
 * rewritten to a "~/" form when an HTTP object is available and the path contains the context's
 * root. The two cache attributes read from and write to the cache object of the context's
 * template, and only when that template is a Cqb. Writing any other attribute throws.
 */
namespace rpo150X {
	using System;

	internal sealed class CSe : Cou {

		public string m = "*";

		private Caa context = null;

		public CSe(Caa g) {
			this.context = g;
			base.P = "_rsb";
		}
		public override Col Ui(string pattern, bool flag) {
			CSe item = new CSe(this.context);
			item.m = pattern;
			Col result = item;
			return result;
		}
		public override string UY(string attribute, bool flag) {
			string value = null;
			// The script object is fetched for every attribute, not only for script.
			Coq script = (Coq)this.context.bte.d.k();
			if (attribute.Equals("script")) {
				string path = Ceq.HS(Ceq.Ut(script.g()));
				CSW http = Cpe.e();
				value = path;
				if (http != null) {
					string root = Ceq.HS(this.context.bte.i);
					// The path is rewritten only when the root occurs in it and is strictly
					// shorter, so a path equal to the root stays unchanged; the remaining text is
					// taken starting at the root's length.
					if (path.IndexOf(root) != -1 && root.Length < path.Length) {
						value = "~/" + CMo.X(path, root.Length);
					}
				}
			}
			else if (CMo.N(attribute, "templateCacheFile")) {
				// When the context's template is not a Cqb, both cache attributes read as null.
				if (this.context.A is Cqb) {
					Cqb template = (Cqb)this.context.A;
					Cqn cache = template.S();
					value = cache.M();
				}
			}
			else if (CMo.N(attribute, "templateCacheKey")) {
				if (this.context.A is Cqb) {
					Cqb template = (Cqb)this.context.A;
					Cqn cache = template.S();
					value = cache.O();
				}
			}
			string result = value;
			return result;
		}
		public override void UZ(string attribute, string value) {
			if (CMo.N(attribute, "templateCacheFile")) {
				if (this.context.A is Cqb) {
					Cqb template = (Cqb)this.context.A;
					Cqn cache = template.S();
					// The literal text "NULL" passes null to the cache; any other value, including
					// an empty string, is passed through unchanged.
					if (value.Equals("NULL")) {
						cache.e(null);
					}
					else {
						cache.e(value);
					}
				}
			}
			else if (CMo.N(attribute, "templateCacheKey")) {
				if (this.context.A is Cqb) {
					Cqb template = (Cqb)this.context.A;
					Cqn cache = template.S();
					if (value.Equals("NULL")) {
						cache.c(null);
					}
					else {
						cache.c(value);
					}
				}
			}
			else {
				// Only the two cache attributes are writable; script is read-only.
				throw new CoT("rsb", "The attribute " + attribute + " cannot be set.");
			}
		}
		public override CHM UC(string pattern, bool flag) {
			CHM names = new CHM();
			// The listing is fixed and ignores the pattern argument.
			string[] attributes = new string[3];
			attributes[0] = "script";
			attributes[1] = "templateCacheFile";
			attributes[2] = "templateCacheKey";
			for (int i = 0; i < attributes.Length; i++) {
				names.Add(attributes[i]);
			}
			CHM result = names;
			return result;
		}
	}
}
