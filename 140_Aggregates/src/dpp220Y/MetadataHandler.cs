/*
 * Loads schema metadata once per schema key into static caches that every instance shares. Load
 * uses local .xsd files when their count fits the service; otherwise it fetches the service's WSDL
 * through CreateSchemaHandler and downloads each absolute http or https import, optionally saving
 * a copy to the metadata folder. Each schema text is handed to a new vdU. After marking the key
 * loaded, Load walks the type map that vdU.Cw returns and links each element to its named type
 * with MapElementTypes. GetDefinitions reads back the definitions that CreateSchemaHandler stored.
 */
using System;

namespace dpp220Y {
	internal class MetadataHandler {
		public void Load(lJZ context, vdv service, bool loadDefinitions) {
			// All caches are static, so this lock serializes every Load across instances. The
			// loaded check and MarkLoaded both sit inside it, so a second caller for the same key
			// returns early instead of parsing again.
			lock (SyncRoot) {
				vdy.U(context, service.hX(), service.hP());
				string[] xsdFiles = vdy.e(context, service.hP(), "*.xsd");
				// This check comes after the two vdy calls, so those calls still run for a schema
				// key that is already loaded.
				if (loadedSchemas.Contains(service.hC())) {
					return;
				}
				// An hd() of 0 accepts any nonzero number of local files, and MetadataService.hd
				// always returns 0. With no local files, or with a count that differs from a
				// nonzero hd(), the remote branch runs.
				if (xsdFiles.Length > 0 && (service.hd() == 0 || xsdFiles.Length == service.hd())) {
					if (loadDefinitions) {
						CreateSchemaHandler(context, service);
					}
					for (int fileIndex = 0; fileIndex < xsdFiles.Length; fileIndex++) {
						string resourceContents = vdy.D(context, xsdFiles[fileIndex]);
						vdU typeHandler = new vdU(context, service);
						typeHandler.q(resourceContents, xsdFiles[fileIndex]);
					}
				} else {
					vdb schemaHandler = CreateSchemaHandler(context, service);
					lMK<string> imports = new lMK<string>();
					lPs<string, string> locations = schemaHandler.K();
					lMc keys = locations.q();
					while (keys.Gh()) {
						string key = (string)keys.GG();
						string location = locations.w(key);
						// Only absolute http or https locations are queued for download, and
						// relative ones are not collected.
						if (location.StartsWith("http://") || location.StartsWith("https://")) {
							imports.Add(location);
						}
					}
					for (int importIndex = 0; importIndex < imports.B(); importIndex++) {
						vw request = service.hh();
						lg response = null;
						try {
							string importUrl = imports.w(importIndex);
							// The check is inside the try, so this error is also logged and
							// rethrown as UM by the catch below.
							if (!importUrl.EndsWith(".xsd")) {
								throw vdd.w("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", new object[] { importUrl });
							}
							request.lg(importUrl);
							response = new lg(request);
							string contents = new la().c(response);
							// A copy is saved only when hX() is true and a folder is set, and a
							// file already present under that name is never overwritten.
							if (service.hX() && !bT.EV(service.hP())) {
								string fileName = service.PX(importUrl);
								string folder = bT.Ep(service.hP());
								// The folder is made to end with lMg.K() before the file name is
								// appended to it.
								if (!folder.EndsWith(lMg.K())) {
									folder += lMg.K();
								}
								string[] existing = vdy.e(context, folder, fileName);
								if (existing.Length == 0) {
									fileName = folder + fileName;
									vdy.x(context, contents, fileName);
								}
							}
							vdU typeHandler = new vdU(context, service);
							typeHandler.q(contents, importUrl);
						} catch (System.Exception exception) {
							// Every failure is logged through the service and then rethrown as UM
							// carrying bT.cO(exception), and the finally block still runs.
							service.PE(exception);
							throw new UM(bT.cO(exception));
						} finally {
							if (response != null) {
								// This runs on both success and failure, so each import's response
								// gets g() called once.
								response.g();
							}
						}
					}
				}
				// The key is marked before type mapping, so if MapElementTypes throws, the key
				// stays loaded and later calls return early without mapping again.
				MarkLoaded(service.hC());
				lPs<string, vdX> typeMap = vdU.Cw(service.hC());
				lMc typeKeys = typeMap.q();
				while (typeKeys.Gh()) {
					string typeKey = (string)typeKeys.GG();
					MapElementTypes(typeMap, typeMap.w(typeKey));
				}
			}
		}
		/// <summary>
		/// Gets the text at hG(), preferring a single matching file in the metadata folder over a
		/// download. It then feeds the address and text into a new vdb and records its D() and Y()
		/// results under hC() in the two static maps.
		/// </summary>
		private vdb CreateSchemaHandler(lJZ context, vdv service) {
			string fileName = service.hG();
			string contents = "";
			// A local lookup needs a folder and a '/' after the first character, and the name is
			// cut at the index just past the last '/'. Zero or several matches fall through to the
			// download.
			if (!bT.EV(service.hP()) && fileName.IndexOf('/') > 0) {
				fileName = lIv.K(fileName, fileName.LastIndexOf('/') + 1);
				string[] dirFiles = vdy.e(context, service.hP(), fileName);
				if (dirFiles != null && dirFiles.Length == 1) {
					contents = bT.f(dirFiles[0]);
				}
			}
			string text = service.hG();
			if (bT.EV(contents)) {
				vw request = service.hh();
				lg response = null;
				try {
					request.lg(text);
					response = new lg(request);
					contents = new la().c(response);
					// A page starting with <html> or containing Not Found is rejected as a bad
					// address rather than parsed as schema text.
					if (contents.Trim().StartsWith("<html>") || contents.Contains("Not Found")) {
						throw new UM(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", text));
					}
				} catch (System.Exception exception) {
					service.PE(exception);
					throw new UM(bT.cO(exception));
				} finally {
					if (response != null) {
						response.g();
					}
				}
			}
			vdb schemaHandler = new vdb(context, service);
			schemaHandler.p(text);
			schemaHandler.Y(contents);
			// Both maps are keyed by hC(), and GetDefinitions reads the first one.
			definitionsBySchema.g(service.hC(), schemaHandler.D());
			baseDefinitionsBySchema.g(service.hC(), schemaHandler.Y());
			return schemaHandler;
		}
		/// <summary>
		/// When x is unset and B is nonempty, the type is looked up under h + ":" + B; for example,
		/// h "ns" and B "Order" give "ns:Order". A name not in the map throws with B and g, and
		/// elements whose x is already set are not looked up again. For a vdl, every member in d is
		/// visited recursively.
		/// </summary>
		protected internal void MapElementTypes(lPs<string, vdX> allComplexTypes, vdX complexType) {
			if (complexType.x == null && !complexType.B.Equals("")) {
				if (allComplexTypes.ContainsKey(complexType.h + ":" + complexType.B)) {
					complexType.x = allComplexTypes.w(complexType.h + ":" + complexType.B);
				} else {
					throw vdd.w("DescribeNativeLists", "The type {0} for element {1} was not recognized.", new object[] { complexType.B, complexType.g });
				}
			}
			if (complexType is vdl) {
				vdl sequence = (vdl)complexType;
				for (int innerElementIndex = 0; innerElementIndex < sequence.d.B(); innerElementIndex++) {
					vdX innerElement = sequence.d.w(innerElementIndex);
					MapElementTypes(allComplexTypes, innerElement);
				}
			}
		}
		private static void MarkLoaded(string schema) {
			if (!loadedSchemas.Contains(schema)) {
				loadedSchemas.Add(schema);
			}
		}
		/// <summary>
		/// Returns null for a null or empty key, otherwise whatever definitionsBySchema.w returns
		/// for it.
		/// </summary>
		public static lMK<vdH> GetDefinitions(string schema) {
			lMK<vdH> definitions;
			if (!bT.EV(schema)) {
				definitions = definitionsBySchema.w(schema);
			} else {
				definitions = null;
			}
			return definitions;
		}
		public MetadataHandler() {
		}
		/// <summary>
		/// Guards the three static collections below while Load runs.
		/// </summary>
		private static object SyncRoot = new object();
		private static lPs<string, lMK<vdH>> definitionsBySchema = new lPs<string, lMK<vdH>>();
		private static lPs<string, lMK<vdH>> baseDefinitionsBySchema = new lPs<string, lMK<vdH>>();
		private static lMK<string> loadedSchemas = new lMK<string>();
	}
}
