using System;
using System.Threading;

namespace draleRex {
	internal partial class Ea : Ew, ED {
		/// <summary>
		/// Defaults initiateoauth to getandrefresh when it is absent or empty, before the base
		/// class applies the settings, so GetInitiateMode yields 1 unless the caller chose
		/// otherwise.
		/// </summary>
		public override void LK(UC settings) {
			string initiateMode = settings.Lv("initiateoauth");
			bool hasMode = !string.IsNullOrEmpty(initiateMode);
			if (!hasMode) {
				((PV) (object) settings).Wj("initiateoauth", "getandrefresh");
			}

			base.LK(settings);
		}

		/// <summary>
		/// Returns true when there is no inner connection. On Kt with initiate mode not off,
		/// expiresin becomes 1 and the call repeats. With a stored timestamp, a one-second lifetime
		/// always grades as near expiry on the next pass: a token issued 500 ms ago gives elapsed
		/// 500 against lifetime 1000, and 1000 - 500 &lt; 10000. The repeat therefore goes back
		/// through o with a stale token. With mode off the exception is rethrown.
		/// </summary>
		public override bool OM() {
			this.o(EP.Catalog);

			bool result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.OM();
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.OM();
					return result;
				}

				throw ex;
			}

			result = true;
			return result;
		}

		/// <summary>
		/// Same token check and Kt retry as OM, with nothing returned; without an inner connection
		/// the call does nothing.
		/// </summary>
		public override void Lf(bool flag) {
			this.o(EP.Catalog);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.Lf(flag);
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.Lf(flag);
				} else {
					throw ex;
				}
			}

		}

		public override void OR() {
			this.o(EP.Catalog);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.OR();
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.OR();
				} else {
					throw ex;
				}
			}

		}

		public override void OT() {
			this.o(EP.Catalog);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.OT();
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.OT();
				} else {
					throw ex;
				}
			}

		}

		public override void Ov() {
			this.o(EP.Catalog);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.Ov();
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.Ov();
				} else {
					throw ex;
				}
			}

		}

		/// <summary>
		/// Reports -1 when there is no inner connection; otherwise the same token check and Kt
		/// retry as OM.
		/// </summary>
		public override int Oj() {
			this.o(EP.Catalog);

			int result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.Oj();
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.Oj();
					return result;
				}

				throw ex;
			}

			result = -1;
			return result;
		}

		public override void Ly(int value) {
			this.o(EP.Catalog);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.Ly(value);
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.Ly(value);
				} else {
					throw ex;
				}
			}

		}

		public override void Ox() {
		}

		/// <summary>
		/// Unlike the other catalog calls, this neither goes through o nor retries on Kt. Catalog
		/// is not an exempt kind, so the guard reduces to avz, which RequiresOAuth holds true only
		/// while its check runs. An empty array is returned when there is no inner connection.
		/// </summary>
		public override string[] OU() {
			string[] result;
			if (!this.IsExemptOperation(EP.Catalog) && this.avz) {
				this.k();
			}

			if (this.avv != null) {
				result = this.avv.OU();
			} else {
				result = new string[0];
			}

			return result;
		}

		/// <summary>
		/// Same token guard as OU; returns an empty RFJ array when there is no inner connection.
		/// </summary>
		public override RFJ[] LO(string name) {
			RFJ[] result;
			if (!this.IsExemptOperation(EP.Catalog) && this.avz) {
				this.k();
			}

			if (this.avv != null) {
				result = this.avv.LO(name);
			} else {
				result = new RFJ[0];
			}

			return result;
		}

		/// <summary>
		/// Catalog lookup forwarded with the Kt retry. When there is no inner connection it returns
		/// an empty array, not null, so callers can iterate without a null check.
		/// </summary>
		public override RFa[] x(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			RFa[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.x(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.x(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new RFa[0];
			return result;
		}

		/// <summary>
		/// Same forwarding and retry shape as x, as are T, v, E and a below. Each retry re-enters
		/// through o, so the token check comes before every attempt.
		/// </summary>
		public override RFa[] R(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			RFa[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.R(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.R(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new RFa[0];
			return result;
		}

		public override zt[] T(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			zt[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.T(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.T(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new zt[0];
			return result;
		}

		public override RFL[] v(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			RFL[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.v(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.v(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new RFL[0];
			return result;
		}

		public override RFE[] E(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			RFE[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.E(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.E(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new RFE[0];
			return result;
		}

		public override RFw[] a(string catalog, string schema, string name) {
			this.o(EP.Catalog);

			RFw[] result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					result = this.avv.a(catalog, schema, name);
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.a(catalog, schema, name);
					return result;
				}

				throw ex;
			}

			result = new RFw[0];
			return result;
		}

		/// <summary>
		/// Runs a statement under the Query kind. The reader from the inner connection is given
		/// this through KB before it is returned; null comes back when there is no inner
		/// connection.
		/// </summary>
		public override UU P(RFD statement, RFQ parameters, int options) {
			this.o(EP.Query);

			UU result;
			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					UU reader = this.avv.P(statement, parameters, options);
					reader.KB(this);
					result = reader;
					return result;
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					result = this.P(statement, parameters, options);
					return result;
				}

				throw ex;
			}

			result = null;
			return result;
		}

		/// <summary>
		/// Query-kind call with the same Kt retry; it does nothing when there is no inner
		/// connection.
		/// </summary>
		public override void Oh() {
			this.o(EP.Query);

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.Oh();
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.Oh();
				} else {
					throw ex;
				}
			}

		}

		/// <summary>
		/// Goes through g rather than o, so the OAuth check here ignores the operation kind and
		/// depends only on RequiresOAuth.
		/// </summary>
		public override void OG() {
			this.g();

			try {
				bool hasConnection = this.avv != null;
				if (hasConnection) {
					this.avv.OG();
				}
			} catch (Kt ex) {
				bool canRetry = this.GetInitiateMode() != 0;
				if (canRetry) {
					this.y.e("expiresin", (object) "1");
					this.OG();
				} else {
					throw ex;
				}
			}

		}

		/// <summary>
		/// Forwarded with no token check and no Kt handling, so an exception here reaches the
		/// caller unchanged.
		/// </summary>
		public override void OD() {
			bool hasConnection = this.avv != null;
			if (hasConnection) {
				this.avv.OD();
			}
		}

		/// <summary>
		/// Ensures a token when RequiresOAuth says one is needed, then forwards OG to the inner
		/// connection if there is one.
		/// </summary>
		public void g() {
			bool required = this.RequiresOAuth();
			if (required) {
				this.k();
			}

			bool hasConnection = this.avv != null;
			if (hasConnection) {
				this.avv.OG();
			}
		}

		/// <summary>
		/// Calls k when _nextpage_ensureoauth is true; true is also the default passed to LE.J.
		/// </summary>
		public void yI() {
			bool ensure = LE.J(this.GetProperty("_nextpage_ensureoauth"), true);
			if (ensure) {
				this.k();
			}

		}

		public void fI(RFM value) {
		}

		/// <summary>
		/// General and Session operations are exempt from the OAuth check; every other EP value is
		/// not.
		/// </summary>
		private bool IsExemptOperation(EP kind) {
			bool isGeneral = kind == EP.General;
			bool isSession = kind == EP.Session;
			bool result;
			if (!isGeneral && !isSession) {
				result = false;
			} else {
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Runs before forwarded calls: exempt kinds pass straight through, and k runs only when
		/// RequiresOAuth returns true.
		/// </summary>
		public void o(EP kind) {
			bool exempt = this.IsExemptOperation(kind);
			bool skip = exempt || !this.RequiresOAuth();
			if (!skip) {
				this.k();
			}

		}

		/// <summary>
		/// Decides whether k must run. avz marks a check in progress, so a nested call during the
		/// check returns false instead of recursing. The finally clears avz even when a lookup
		/// throws.
		/// </summary>
		private bool RequiresOAuth() {
			bool checking = this.avz;
			if (checking) {
				return false;
			} else {
				bool result;
				try {
					this.avz = true;
					// Only the values * and Always make OAuth apply; anything else returns false
					// at once.
					string requirement = CnQ.i.N(RFi.OAuthRequirement);
					bool applies = "*".Equals(requirement) || "Always".Equals(requirement);
					if (!applies) {
						result = false;
						return result;
					}

					int mode = this.GetInitiateMode();
					bool required = mode != 0;

					// Under Always, any initiate mode other than off is enough. Under *, the
					// GetOAuthAccessToken lookup through y must also give a non-zero count from
					// i(); for example, mode 1 with a count of 0 yields false.
					bool checkTokens = required && !"Always".Equals(requirement);
					if (checkTokens) {
						nw tokens = this.y.l((string) null, (string) null, "GetOAuthAccessToken");
						bool hasTokens = ((JE<RFE>) tokens).i() != 0;
						if (!hasTokens) {
							required = false;
						}
					}

					result = required;
				} finally {
					this.avz = false;
				}

				return result;
			}
		}

		private void LoadSettings() {
			this.avx = this.GetSettingsLocation();

			if (this.IsMemoryLocation(this.avx)) {
				string content = t.u(this.avx);
				bool isEmpty = LE.yp(content);
				if (!isEmpty) {
					RhF<string, string> values = H(content);
					Roa keys = values.r();

					while (keys.Mx()) {
						string key = (string) keys.MD();
						this.y.e(key, (object) values.u(key));
					}
				}
			} else {
				// Expands a leading %APPDATA% with QQ.F() and then rewrites both kinds of slash to
				// the separator reported by Roh.u(), so a setting written with either path style
				// resolves the same way.
				bool check = this.avx.StartsWith("%APPDATA%");
				if (check) {
					this.avx = LE.Bc(this.avx, "%APPDATA%", QQ.F());
				}

				check = this.avx.Contains("/") || this.avx.Contains("\\");
				if (check) {
					check = Roh.u().Equals("\\");
					if (check) {
						this.avx = LE.Bc(this.avx, "/", "\\");
					} else {
						check = Roh.u().Equals("/");
						if (check) {
							this.avx = LE.Bc(this.avx, "\\", "/");
						}
					}
				}

				check = this.avx.Length > 0;
				if (check) {
					string path = this.avx;
					bool deleteAfterRead = false;
					string location = this.avx;
					string[] defaultParts = new string[7];
					defaultParts[0] = QQ.F();
					defaultParts[1] = Roh.u();
					defaultParts[2] = "EvdeFen";
					defaultParts[3] = Roh.u();
					defaultParts[4] = "SharePoint Data Provider";
					defaultParts[5] = Roh.u();
					defaultParts[6] = "OAuthSettings.txt";
					// Compares the location with the default settings path built from QQ.F() and
					// fixed folder names. Only for that default, and only when that file does not
					// exist yet, an OAuthSettings.txt under QQ.g() is read instead. That file is
					// marked for deletion afterwards, and a later save can write its values to the
					// default path.
					check = !location.Equals(string.Concat(defaultParts));
					if (!check) {
						Roh defaultFile = new Roh(this.avx);
						check = defaultFile.V();
						if (!check) {
							Roh legacyFile = new Roh(LE.q(QQ.g(), "OAuthSettings.txt"));
							check = legacyFile.V();
							if (check) {
								path = LE.q(QQ.g(), "OAuthSettings.txt");
								deleteAfterRead = true;
							}
						}
					} else {
						Roh target = new Roh(this.avx);
						// For any other location that exists and for which d() is false,
						// OAuthSettings.txt is appended; the result becomes both avx and the path
						// read.
						check = !target.V() || target.d();
						if (!check) {
							this.avx = LE.q(this.avx, "OAuthSettings.txt");
							path = this.avx;
						}
					}

					Roh settingsFile = new Roh(path);
					ES cipher = this.CreateCipher();
					check = settingsFile.V();
					if (check) {
						System.IO.TextReader reader = null;

						try {
							try {
								reader = new System.IO.StreamReader(path);
								string line = reader.ReadLine();
								// Content is treated as encrypted only when a cipher exists and
								// the first line starts with encrypted:; otherwise the lines are
								// parsed as plain key=value text from the first line on.
								check = !LE.yp(line) && cipher != null && line.StartsWith("encrypted:");
								if (check) {
									RxP buffer = new RxP();

									// All lines, the first included, are joined into one buffer
									// with no separators added, before the prefix is removed.
									do {
										buffer.MO(line);
										check = (line = reader.ReadLine()) != null;
									} while (check);

									try {
										reader.Close();
										reader = null;
									} catch (Exception) {
									}

									string data = buffer.ToString().Substring("encrypted:".Length);
									// SaveSettings writes encrypted:, the key id, a colon and the
									// ciphertext. When the text before the first colon matches
									// cipher.ys(), it is removed; otherwise the whole remainder
									// goes to fn unchanged.
									int separator = data.IndexOf(":");
									check = separator > -1;
									if (check) {
										string keyId = RxL.i(data, 0, separator);
										check = RxL.p(keyId, cipher.ys());
										if (check) {
											data = RxL.o(data, separator + 1);
										}
									}

									string decrypted = cipher.fn(data);
									reader = new System.IO.StringReader(decrypted);
									line = reader.ReadLine();
								}

								// Each trimmed line is split at its first =, so values may contain
								// further = signs; for example, a=b=c stores key a with value b=c.
								// Lines without = are skipped.
								while (line != null) {
									string entry = line.Trim();
									int index = entry.IndexOf("=");
									if (index != -1) {
										string key = RxL.i(entry, 0, index);
										string value = RxL.o(entry, index + 1);
										this.y.e(key, (object) value);
									}

									line = reader.ReadLine();
								}
							} catch (Exception ex) {
								// Read failures are thrown as OauthException only when avy is set.
								// Otherwise they are swallowed, and whatever was loaded before the
								// failure stays in y.
								if (this.avy) {
									string code = "OauthException";
									string message = "An error was encountered when reading the OAuthSettings: [{0}]";
									object[] arguments = new object[1];
									arguments[0] = LE.aM(ex);
									throw EC.V(code, message, arguments);
								}
							}
						} finally {
							// Runs on every path: the cipher is released with yn, a reader still
							// open is closed, and the file from QQ.g() is removed only after the
							// read attempt.
							if (cipher != null) {
								cipher.yn();
							}

							if (reader != null) {
								try {
									reader.Close();
								} catch (Exception) {
								}
							}

							if (deleteAfterRead) {
								try {
									settingsFile.i();
								} catch (Exception) {
								}
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the token settings to the avx that LoadSettings resolved, and does nothing when
		/// avx is empty. It relies on LoadSettings having run first, as it does in k, so %APPDATA%
		/// and slashes are already resolved.
		/// </summary>
		private void SaveSettings() {
			bool isEmpty = LE.yp(this.avx);
			if (!isEmpty) {
				bool isMemory = this.IsMemoryLocation(this.avx);
				if (isMemory) {
					t.d(this.avx, this.SerializeSettings());
				} else {
					// The parent folder is created when missing, and any existing file is deleted
					// before the new content is written; a failed write therefore leaves no
					// settings file behind.
					Roh settingsFile = new Roh(this.avx);
					string parentPath = settingsFile.F();
					Roh parent = new Roh(parentPath);
					bool exists = parent.V();
					if (!exists) {
						parent.e();
					}

					exists = settingsFile.V();
					if (exists) {
						settingsFile.i();
					}

					ES cipher = this.CreateCipher();

					try {
						string content = this.SerializeSettings();
						// With a cipher, the text becomes encrypted:, the key id from ys(), a
						// colon and the ciphertext, which is the format LoadSettings checks for.
						if (cipher != null) {
							content = "encrypted:" + cipher.ys() + ":" + cipher.fs(content);
						}

						LE.w(content, this.avx);
					} catch (Exception ex) {
						// As with reading, write errors surface only when avy is set.
						if (this.avy) {
							string code = "OauthException";
							string message = "An error was encountered when writing the OAuthSettings to disk: [{0}]";
							object[] arguments = new object[1];
							arguments[0] = LE.aM(ex);
							throw EC.V(code, message, arguments);
						}
					} finally {
						if (cipher != null) {
							cipher.yn();
						}

					}
				}

			}
		}

		/// <summary>
		/// Parses key=value lines separated by Environment.NewLine into a new map. Only segments
		/// followed by a newline are read, so text after the last newline is ignored; for example,
		/// a=1, a newline, then b=2 with no final newline yields only a. SerializeSettings ends
		/// every entry with a newline, so its own output round-trips.
		/// </summary>
		public static RhF<string, string> H(string content) {
			string newLine = Environment.NewLine;
			RhF<string, string> values = new RhF<string, string>();
			int start = 0;

			int end;
			for (end = 0; (end = content.IndexOf(newLine, start)) != -1; start = end + newLine.Length) {
				string entry = RxL.i(content, start, end).Trim();
				int index = entry.IndexOf("=");
				if (index != -1) {
					string key = RxL.i(entry, 0, index);
					string value = RxL.o(entry, index + 1);
					values.d(key, value);
				}
			}

			return values;
		}

		/// <summary>
		/// Builds key=value lines for each key in awa. Emptiness is tested on the key's own
		/// property, while the written value comes from the mapped name. StoreTokenValues writes
		/// the same value under both names, so after a fetch the two agree.
		/// </summary>
		private string SerializeSettings() {
			RxP buffer = new RxP();
			string newLine = Environment.NewLine;
			Roa keys = this.awa.r();

			while (keys.Mx()) {
				string key = (string) keys.MD();
				string mappedKey = this.awa.u(key);
				bool isEmpty = LE.yp(this.GetProperty(key));
				if (!isEmpty) {
					buffer.MO(key).MO("=").MO(this.GetProperty(mappedKey)).MO(newLine);
				}
			}

			string result = buffer.ToString();
			return result;
		}

		/// <summary>
		/// Loads settings, gets or refreshes the token when needed, then copies the persisted
		/// values into y. It runs only when EnforceOAuth is true or none of the alternate
		/// authentication properties has a value; EnforceOAuth also blanks user and password first.
		/// </summary>
		public void k() {
			bool enforce = LE.J(this.GetProperty("EnforceOAuth"), false);
			if (enforce || !this.IsAlternateAuthenticationSet()) {
				if (enforce) {
					this.y.Wj("user", "");
					this.y.Wj("password", "");
				}

				// avw is static, so only one instance at a time in this process loads, refreshes
				// or saves settings.
				object syncRoot = avw;
				bool lockTaken = false;

				try {
					Monitor.Enter(syncRoot, ref lockTaken);
					this.LoadSettings();
					bool enabled = this.GetInitiateMode() != 0;
					// With initiate mode off, no token is fetched and the persisted values are not
					// copied either.
					if (!enabled) {
						return;
					}

					string clientId = this.GetProperty("oauthclientid");
					string clientSecret = this.GetProperty("oauthclientsecret");
					bool hasAlternateGrant = !LE.yp(this.GetProperty(""));
					bool isPasswordGrant = this.GetProperty("oauthgranttype") != null && this.GetProperty("oauthgranttype").Equals("PASSWORD");
					bool noClientNeeded = CnQ.i.r(RFi.OAuthWithoutClientCredentials);
					// Client id and secret are both needed unless CnQ reports
					// OAuthWithoutClientCredentials or hasAlternateGrant is true. When they are
					// missing and alternate authentication properties are configured, k returns
					// quietly instead of throwing.
					bool canInitiate = clientId.Length > 0 && clientSecret.Length > 0 || noClientNeeded || hasAlternateGrant;
					if (!canInitiate) {
						if (this.HasAlternateAuthentication()) {
							return;
						}

						throw EC.V("OauthException", "'OAuthClientId' and 'OAuthClientSecret' are needed to initiate OAuth.");
					}

					yb state = this.GetTokenState();
					if (state != yb.Valid) {
						bool useLockFile = !this.IsMemoryLocation(this.avx) && this.avx.Length > 0;
						if (useLockFile) {
							string lockFile = LE.b((string) null, this.avx);

							try {
								long start = RoP.A();
								// The wait limit is y.bY() seconds converted to milliseconds,
								// never less than the lease, and the lease is at least 2000 ms.
								// For example, bY() of 1 with no lease setting gives a lease of
								// 2000 and a timeout of 2000.
								long timeout = this.y.bY() * 1000L;
								int lease = LE.C(this.GetProperty("OAuthTokenLeaseTime"), 2000);
								if (lease < 2000) {
									lease = 2000;
								}

								if (timeout < (long) lease) {
									timeout = (long) lease;
								}

								// Before any waiting, a lock whose LE.l value is older than start
								// minus timeout is handed to LE.J, the same call that releases the
								// lock below.
								if (LE.l(this.avx + ".lock") < start - timeout) {
									LE.J(this.avx + ".lock");
								}

								// Polls every 50 ms until LE.b returns a lock name. Past the
								// timeout, a lock no newer than start is cleared; a newer one
								// restarts the timer from now.
								while (lockFile.Equals("")) {
									LE.i(V, 50, true);
									if (RoP.A() > start + timeout) {
										if (LE.l(this.avx + ".lock") <= start) {
											LE.J(this.avx + ".lock");
										} else {
											start = RoP.A();
										}
									}

									lockFile = LE.b((string) null, this.avx);
								}

								// Reloads and regrades the token after getting the lock, because
								// another holder may have just stored a fresh one. ExpiringSoon or
								// Unknown then waits out the full lease before a token is fetched.
								this.LoadSettings();
								state = this.GetTokenState();
								if ((state == yb.ExpiringSoon || state == yb.Unknown) && lease > 0) {
									long waitStart = RoP.A();

									while (RoP.A() - waitStart < (long) lease) {
										LE.i(V, 50, true);
									}
								}

								if (state != yb.Valid) {
									this.AcquireToken(state, hasAlternateGrant, isPasswordGrant);
								}
							} finally {
								// Releases the lock even when fetching the token throws.
								LE.J(lockFile);
							}
						} else {
							this.AcquireToken(state, hasAlternateGrant, isPasswordGrant);
						}
					}

					// Persisted _persist_ values overwrite the live properties only when
					// non-empty, so an empty stored value never clears one the caller set.
					string accessToken = this.GetProperty("_persist_oauthaccesstoken");
					if (accessToken.Length > 0) {
						this.y.e("oauthaccesstoken", (object) accessToken);
					}

					string accessTokenSecret = this.GetProperty("_persist_oauthaccesstokensecret");
					if (accessTokenSecret.Length > 0) {
						this.y.e("oauthaccesstokensecret", (object) accessTokenSecret);
					}

					string serverUrl = this.GetProperty("_persist_oauthserverurl");
					if (serverUrl.Length > 0) {
						this.y.e("oauthserverurl", (object) serverUrl);
					}

					string companyId = this.GetProperty("_persist_companyid");
					if (companyId.Length > 0) {
						this.y.e("companyid", (object) companyId);
					}

					string instanceUrl = this.GetProperty("_persist_instanceurl");
					if (instanceUrl.Length > 0) {
						this.y.e("instanceurl", (object) instanceUrl);
					}
				} finally {
					if (lockTaken) {
						Monitor.Exit(syncRoot);
					}

				}
			}
		}

		/// <summary>
		/// Chooses the grant from the token state and initiate mode, then always saves settings.
		/// NoToken asks for a new token only in mode 1. Expired or ExpiringSoon asks for a new
		/// token when an alternate or password grant applies, else refreshes if a refresh token
		/// exists, else asks anew in mode 1. NoToken or Unknown with a refresh token refreshes. For
		/// example, mode 2 with NoToken and no refresh token fetches nothing and just saves.
		/// </summary>
		private void AcquireToken(yb state, bool hasAlternateGrant, bool isPasswordGrant) {
			int mode = this.GetInitiateMode();
			string refreshToken = this.GetRefreshToken();
			if (state == yb.NoToken && mode == 1) {
				this.RequestNewToken(hasAlternateGrant || isPasswordGrant);
			} else if (state == yb.Expired || state == yb.ExpiringSoon) {
				if (hasAlternateGrant || isPasswordGrant) {
					this.RequestNewToken(true);
				} else if (refreshToken.Length > 0) {
					this.RefreshToken();
				} else if (mode == 1) {
					this.RequestNewToken(false);
				}
			} else if ((state == yb.NoToken || state == yb.Unknown) && refreshToken.Length > 0) {
				this.RefreshToken();
			}

			this.SaveSettings();
		}

		private string GetSettingsLocation() {
			string location = this.GetProperty("OAuthSettingsLocation");
			return location;
		}

		private string GetAccessToken() {
			string token = this.GetProperty("oauthaccesstoken");
			bool hasToken = token.Length > 0;
			if (!hasToken) {
				token = this.GetProperty("_persist_oauthaccesstoken");
			}

			return token;
		}

		/// <summary>
		/// Falls back to the persisted lifetime and caches it in expiresin, so later reads,
		/// including the retry paths that set it to 1, see the live value first.
		/// </summary>
		private string GetExpiresIn() {
			string expiresIn = this.GetProperty("expiresin");
			bool hasValue = expiresIn.Length > 0;
			if (!hasValue) {
				expiresIn = this.GetProperty("_persist_oauthexpiresin");
				this.y.e("expiresin", (object) expiresIn);
			}

			return expiresIn;
		}

		/// <summary>
		/// Falls back to the persisted refresh token and caches it in the live property.
		/// </summary>
		private string GetRefreshToken() {
			string token = this.GetProperty("oauthrefreshtoken");
			bool hasToken = token.Length > 0;
			if (!hasToken) {
				token = this.GetProperty("_persist_oauthrefreshtoken");
				this.y.e("oauthrefreshtoken", (object) token);
			}

			return token;
		}

		/// <summary>
		/// Maps initiateoauth to 0 for empty or OFF, 1 for GETANDREFRESH and 2 for REFRESH. Any
		/// other text gives 1 when QQ.q accepts it and 0 otherwise. Every caller in this class
		/// treats 0 as off.
		/// </summary>
		private int GetInitiateMode() {
			string mode = this.GetProperty("initiateoauth");
			bool matches = LE.yp(mode) || RxL.p(mode, "OFF");
			if (matches) {
				return 0;
			} else {
				matches = RxL.p(mode, "GETANDREFRESH");
				if (matches) {
					return 1;
				} else {
					matches = RxL.p(mode, "REFRESH");
					if (matches) {
						return 2;
					} else {
						matches = QQ.q(mode);
						return matches ? 1 : 0;
					}
				}
			}
		}

		private string GetVerifier() {
			string verifier = this.GetProperty("oauthverifier");
			return verifier;
		}

		/// <summary>
		/// Never returns null: a missing property reads as an empty string, so callers can use
		/// Length directly.
		/// </summary>
		private string GetProperty(string name) {
			string value = this.y.Lv(name);
			string result = value == null ? "" : value;
			return result;
		}

		/// <summary>
		/// True as soon as an alternate-authentication list is configured, whether or not any
		/// listed property is set.
		/// </summary>
		private bool HasAlternateAuthentication() {
			string properties = CnQ.i.N(RFi.AlternateAuthProperties);
			bool result;
			if (!LE.yp(properties)) {
				result = true;
			} else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Splits the configured list on commas and returns true when any named property has a
		/// non-blank value.
		/// </summary>
		private bool IsAlternateAuthenticationSet() {
			string properties = CnQ.i.N(RFi.AlternateAuthProperties);
			bool isEmpty = LE.yp(properties);
			if (!isEmpty) {
				string[] names = LE.z(properties, true, ',');
				int index = 0;

				while (index < names.Length) {
					string name = names[index];
					bool isSet = this.GetProperty(name).Trim().Length > 0;
					if (isSet) {
						return true;
					}

					++index;
				}
			}

			return false;
		}

		/// <summary>
		/// Throws ConnectionException when CheckPromptMode (default true) is on, PromptMode
		/// (default prompt) is noprompt and promptNotNeeded is false; otherwise requests a new
		/// token.
		/// </summary>
		private void RequestNewToken(bool promptNotNeeded) {
			bool checkPromptMode = this.y.k("CheckPromptMode", true);
			string promptMode = LE.S(this.y.Lv("PromptMode"), "prompt");
			bool allowed = !checkPromptMode || !RxL.p(promptMode, "noprompt") || promptNotNeeded;
			if (!allowed) {
				throw EC.V("ConnectionException", "The driver requires a user prompt for OAuth authentication which is not allowed by this application. Please use the DSN manager to authenticate before using the driver in this application.");
			} else {
				this.FetchToken(1);
			}
		}

		private void RefreshToken() {
			this.FetchToken(0);
		}

		private void FetchToken(int mode) {
			Roo parameters = new Roo();
			RQE<RnJ> result = null;
			// The timestamp is stored before the request, so token age is measured from when the
			// request began; GetTokenState compares it with RoP.A().
			this.y.Wj("_persist_token_timestamp", "" + RoP.A());
			switch (mode) {
				case 1:
					// A verifier selects WEB mode and is sent with the request; without one, APP
					// mode is used.
					bool noVerifier = LE.yp(this.GetVerifier());
					if (!noVerifier) {
						parameters.b("authmode", "WEB");
						parameters.b("Verifier", this.GetVerifier());
					} else {
						parameters.b("authmode", "APP");
					}

					result = this.h((IJE) null, (string) null, 0, "GetOAuthAccessToken.rsb", parameters, 0, EP.Query);
					break;
				case 0:
					parameters.b("oauthrefreshtoken", this.GetRefreshToken());
					result = this.h((IJE) null, (string) null, 0, "RefreshOAuthAccessToken.rsb", parameters, 0, EP.Query);
					break;
			}

			// Only the first result row is stored. An empty result leaves the stored values
			// unchanged, apart from the new timestamp.
			bool hasRows = result.Y() > 0;
			if (hasRows) {
				this.StoreTokenValues(result.sB(0));
			}

		}

		/// <summary>
		/// awa maps each setting name to a result column. Every non-empty column value is written
		/// under both names, which keeps the two lookups in SerializeSettings in agreement.
		/// </summary>
		private void StoreTokenValues(RnJ row) {
			Roa keys = this.awa.r();

			while (keys.Mx()) {
				string key = (string) keys.MD();
				string column = this.awa.u(key);
				string value = row.jj(column);
				bool isEmpty = LE.yp(value);
				if (!isEmpty) {
					this.y.e(key, (object) value);
					this.y.e(column, (object) value);
				}
			}

		}

		/// <summary>
		/// Grades the token by age. No token gives NoToken, a missing lifetime or timestamp gives
		/// Unknown, and a lifetime of -1 is always Valid. Otherwise, with the lifetime in ms, an
		/// age past 90% of it or within 10 s of its end is near expiry: ExpiringSoon while the age
		/// is under lifetime plus 2 s, Expired after that. For example, 3600 s with age 3,300,000
		/// ms exceeds 3,240,000, giving ExpiringSoon; age 3,700,000 gives Expired.
		/// </summary>
		private yb GetTokenState() {
			string accessToken = this.GetAccessToken();
			bool hasToken = accessToken.Length > 0;
			if (!hasToken) {
				return yb.NoToken;
			} else {
				string expiresIn = this.GetExpiresIn();
				string timestamp = this.GetProperty("_persist_token_timestamp");
				bool hasTiming = expiresIn.Length > 0 && timestamp.Length > 0;
				if (!hasTiming) {
					return yb.Unknown;
				} else {
					// long.Parse throws on text that is not a number, and that exception is not
					// caught here.
					long lifetimeSeconds = long.Parse(expiresIn);
					if (lifetimeSeconds == -1L) {
						return yb.Valid;
					} else {
						long issued = long.Parse(timestamp);
						long now = RoP.A();
						long elapsed = now - issued;
						long lifetime = lifetimeSeconds * 1000L;
						bool nearExpiry = elapsed > lifetime * 0.9 || lifetime - elapsed < 10000L;
						if (nearExpiry) {
							bool stillValid = elapsed < lifetime + 2000L;
							return stillValid ? yb.ExpiringSoon : yb.Expired;
						} else {
							return yb.Valid;
						}
					}
				}
			}
		}

		private bool IsMemoryLocation(string location) {
			bool result = !LE.yp(location) && location.ToLower().StartsWith("memory://");
			return result;
		}

		/// <summary>
		/// A non-empty OAuthEncryptKey yields an AES256 cipher; without it, settings are read and
		/// written as plain text.
		/// </summary>
		private ES CreateCipher() {
			string key = this.GetProperty("OAuthEncryptKey");
			bool isEmpty = LE.yp(key);
			ES result;
			if (!isEmpty) {
				result = ES.V("AES256", key);
			} else {
				result = null;
			}

			return result;
		}

		static Ea() {
			V = new object();
			t = new RhF<string, string>();
			avw = new object();
		}
	}
}
