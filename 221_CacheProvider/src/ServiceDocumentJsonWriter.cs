/*
 * Writes a JSON service document that lists metadata elements by name. Callers call WriteHeader
 * first, then WriteEntry once per element, then WriteFooter. The shape of the output depends on
 * how ccd compares with ResponseWriterBase.w, .v and .r. entryCount is the state shared across
 * WriteEntry calls and places the commas.
 */
using System.Web;
using System.Windows.Forms;

namespace CacheProvider {
	internal sealed class ServiceDocumentJsonWriter : JsonWriterBase {
		public override void WriteEntry(WriterContext context, MetadataElement element) {
			bool flag = cce;
			if (!flag) {
				this.d(context);
			}
			// An entry is skipped, and not counted, if the element is null, if StringUtil.pb holds
			// for its name, or if TextComparer.x matches its kind with FunctionImport.
			flag = (element == null || StringUtil.pb(element.x("odata:name")) || TextComparer.x(element.x("odata:kind"), "FunctionImport"));
			if (!flag) {
				// Every written entry except the first gets a leading comma.
				flag = (this.entryCount > 0);
				if (flag) {
					((ResponseWriterBase)this).d.Cl(",");
				}
				// If ccd is above r, the entry is an object with name, kind and url, and the url
				// repeats the name.
				flag = !(ccd > ResponseWriterBase.r);
				if (!flag) {
					ResponseTextWriter writer = ((ResponseWriterBase)this).d;
					string str = "{\"name\":\"";
					string arg = JsonEscaper.c(element.x("odata:name"));
					string str2 = "\",\"kind\":\"";
					string arg2 = JsonEscaper.c(element.x("odata:kind"));
					string str3 = "\",\"url\":\"";
					string arg3 = JsonEscaper.c(element.x("odata:name"));
					writer.Cl(str + arg + str2 + arg2 + str3 + arg3 + "\"}");
				} else {
					// If ccd is above v but not above r, the object has only name and url.
					// Otherwise the entry is just the quoted name.
					flag = !(ccd > ResponseWriterBase.v);
					if (!flag) {
						ResponseTextWriter writer2 = ((ResponseWriterBase)this).d;
						string str4 = "{\"name\":\"";
						string arg4 = JsonEscaper.c(element.x("odata:name"));
						string str5 = "\",\"url\":\"";
						string arg5 = JsonEscaper.c(element.x("odata:name"));
						writer2.Cl(str4 + arg4 + str5 + arg5 + "\"}");
					} else {
						((ResponseWriterBase)this).d.Cl("\"").Cl(JsonEscaper.c(element.x("odata:name"))).Cl("\"");
					}
				}
				this.entryCount++;
			}
			// li runs on every call, even when the entry is skipped.
			this.li(context);
		}

		protected internal override bool SupportsNestedResults() {
			return true;
		}

		protected internal override string GetContentType(WriterContext context) {
			return "application/json;charset=utf-8";
		}

		protected internal override void WriteHeader(string name) {
			// If ccd is at or above w, the header uses @odata.context. If it is above v, it uses
			// odata.metadata. Otherwise it opens an EntitySets array.
			bool flag = ccd >= ResponseWriterBase.w;
			if (!flag) {
				flag = !(ccd > ResponseWriterBase.v);
				if (!flag) {
					((ResponseWriterBase)this).d.Cl("{\"odata.metadata\":\"" + p + "$metadata\",\"value\":[");
				} else {
					((ResponseWriterBase)this).d.Cl("{\r\n");
					((ResponseWriterBase)this).d.Cl("");
					((ResponseWriterBase)this).d.Cl("\"EntitySets\" : [\r\n");
				}
			} else {
				((ResponseWriterBase)this).d.Cl("{\"@odata.context\":\"" + p + "$metadata\",\"value\":[");
			}
		}

		protected internal override void WriteFooter() {
			// This tests ccd against v in the same way WriteHeader does.
			bool flag = !(ccd > ResponseWriterBase.v);
			if (!flag) {
				((ResponseWriterBase)this).d.Cl("]}");
			} else {
				((ResponseWriterBase)this).d.Cl("\r\n]");
				((ResponseWriterBase)this).d.Cl("\r\n}");
				((ResponseWriterBase)this).d.Cl("\r\n}");
			}
		}

		/// <summary>
		/// This counts only the entries actually written. Nothing here resets it.
		/// </summary>
		private int entryCount = 0;
	}
}
