/*
 * Loads schema metadata once per cache key, under a single static lock. It either parses the local
 * *.xsd files in connection.NA(), or parses the WSDL and downloads every http or https schema
 * import, optionally saving each one to that folder. Every schema is parsed with a fresh DMY.
 * Afterwards the DMq is marked loaded and b resolves each type's reference into its N field.
 */
using System;
namespace jwo230I {
	internal class DMw {
		/// <summary>
		/// Static, so loads for different keys and from different instances also wait on each
		/// other.
		/// </summary>
		private static object SyncRoot = new object();

		public void b(fbM settings, DNq connection, DMH cache, bool loadWsdl) {
			DMq metadata = cache.g(connection.Nq());
			bool lockTaken = false;
			try {
				System.Threading.Monitor.Enter(SyncRoot, ref lockTaken);
				DMP.V(settings, connection.NP(), connection.NA());
				string[] localFiles = DMP.C(settings, connection.NA(), "*.xsd");
				bool flag = metadata.H();
				if (!flag) {
					// Local files are used only when at least one exists and connection.Ni() is
					// either 0 or equal to the count. For example, 3 files with Ni() of 0 or 3
					// stay local, while 3 files with Ni() of 5, or no files at all, take the
					// download path.
					flag = !(localFiles.Length > 0) || (connection.Ni() != 0 && localFiles.Length != connection.Ni());
					if (!flag) {
						// On the local path, loadWsdl only decides whether the WSDL message and
						// port-type lists are filled as well.
						flag = !loadWsdl;
						if (!flag) {
							this.LoadWsdl(settings, connection, cache);
						}
						for (int index = 0; index < localFiles.Length; index++) {
							string content = DMP.D(settings, localFiles[index]);
							DMY schema = new DMY(settings, connection, cache);
							schema.U(content, localFiles[index]);
						}
					}
					else {
						DMv wsdl = this.LoadWsdl(settings, connection, cache);
						DfS<string> urls = new DfS<string>();
						fgH<string, string> imports = wsdl.M();
						Dfx keys = imports.H();
						while (keys.TA()) {
							string key = (string) keys.Tq();
							string location = imports.t(key);
							flag = !(location.StartsWith("http://") || location.StartsWith("https://"));
							if (!flag) {
								urls.Add(location);
							}
						}
						for (int index = 0; index < urls.H(); index++) {
							Dc request = connection.Nx();
							DE response = null;
							try {
								string url = urls.D(index);
								// A URL not ending in .xsd throws. The catch below passes it to
								// connection.Tw and rethrows it as qo, so one bad import stops the
								// whole load.
								flag = url.EndsWith(".xsd");
								if (!flag) {
									throw DMT.b("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", new object[] { url });
								}
								request.tR(url);
								response = new DE(request);
								string content = new Dg().M(response);
								flag = !connection.NP() || Hw.Fe(connection.NA());
								if (!flag) {
									string fileName = connection.TT(url);
									string folder = Hw.Ft(connection.NA());
									flag = folder.EndsWith(DfH.p());
									if (!flag) {
										folder += DfH.p();
									}
									// A file already present under that name is not overwritten;
									// the downloaded content is parsed from memory either way.
									string[] existing = DMP.C(settings, folder, fileName);
									flag = existing.Length != 0;
									if (!flag) {
										fileName = folder + fileName;
										DMP.b(settings, content, fileName);
									}
								}
								DMY schema = new DMY(settings, connection, cache);
								schema.U(content, url);
							}
							catch (Exception ex) {
								connection.Tw(ex);
								throw new qo(Hw.ta(ex));
							}
							finally {
								if (response != null) {
									response.X();
								}
							}
						}
					}
					metadata.t();
					// Each type is linked to the DMI named by its b and g, recursing into the
					// children of complex types.
					fgH<string, DMI> types = metadata.C();
					Dfx typeKeys = types.H();
					while (typeKeys.TA()) {
						string typeKey = (string) typeKeys.Tq();
						this.b(types, types.t(typeKey));
					}
				}
			}
			finally {
				if (lockTaken) {
					System.Threading.Monitor.Exit(SyncRoot);
				}
			}
		}
		private DMv LoadWsdl(fbM settings, DNq connection, DMH cache) {
			string fileName = connection.NG();
			string content = "";
			// A local copy is tried only when NA() passes the Hw.Fe check and NG() contains a '/'
			// after its first character. It is read only when exactly one file in NA() matches the
			// text after the last '/'.
			bool flag = Hw.Fe(connection.NA()) || !(fileName.IndexOf('/') > 0);
			if (!flag) {
				fileName = DDE.vj(fileName, fileName.LastIndexOf('/') + 1);
				string[] files = DMP.C(settings, connection.NA(), fileName);
				flag = files == null || !(files.Length == 1);
				if (!flag) {
					content = Hw.b(files[0]);
				}
			}
			string url = connection.NG();
			flag = !Hw.Fe(content);
			if (!flag) {
				Dc request = connection.Nx();
				DE response = null;
				try {
					request.tR(url);
					response = new DE(request);
					content = new Dg().M(response);
					// A trimmed body starting with "<html>" or containing "Not Found" is rejected.
					// That qo is caught just below, passed to connection.Tw and rewrapped.
					flag = !(content.Trim().StartsWith("<html>") || content.Contains("Not Found"));
					if (!flag) {
						throw new qo(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", url));
					}
				}
				catch (Exception ex) {
					connection.Tw(ex);
					throw new qo(Hw.ta(ex));
				}
				finally {
					if (response != null) {
						response.X();
					}
				}
			}
			DMv wsdl = new DMv(settings, connection, cache);
			wsdl.R(url);
			wsdl.M(content);
			// Copies the parsed message and port-type lists into the cache entry for the same key
			// that b uses.
			cache.g(connection.Nq()).H(wsdl.R(), wsdl.g());
			DMv result = wsdl;
			return result;
		}
		protected internal void b(fgH<string, DMI> types, DMI type) {
			// Resolution is skipped when N is already set or g is empty. Otherwise the key b + ":"
			// + g, for example "urn:x:Address", must exist in types; if it is missing, a
			// DescribeNativeLists error naming g and d is thrown.
			bool flag = type.N != null || type.g.Equals("");
			if (!flag) {
				flag = !types.ContainsKey(type.b + ":" + type.g);
				if (flag) {
					throw DMT.b("DescribeNativeLists", "The type {0} for element {1} was not recognized.", new object[] { type.g, type.d });
				}
				type.N = types.t(type.b + ":" + type.g);
			}
			flag = !(type is DME);
			if (!flag) {
				DME complexType = (DME) type;
				for (int index = 0; index < complexType.D.H(); index++) {
					DMI child = complexType.D.D(index);
					this.b(types, child);
				}
			}
		}
	}
}
