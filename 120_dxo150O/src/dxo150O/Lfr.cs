/*
 * Exposes the HTTP request as an item named _request, reading through httpContext.f(). vC maps a
 * prefix before the first ':' to a source: query string, form, server variables, authentication or
 * application path. With no prefix it reads the body or does a general lookup. ve lists the names
 * that can be read this way, and vS supports only a transfer. Without an HTTP context, reads
 * return null, lists are empty and transfer does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace dxo150O {
	internal sealed class Lfr : LVh {
		private LfA httpContext = null;
		public Lfr() {
			this.httpContext = LBO.N();
			g = "_request";
		}

		/// <summary>
		/// The filter is not stored, so the child lists the same names as a fresh instance.
		/// </summary>
		public override LVs vo(string filter, bool option) {
			Lfr child = new Lfr();
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option) {
			string prefix = "";
			string key = name;
			int index = name.IndexOf(':');
			string value = null;
			if(index != - 1) {
				// The prefix is lowercased, but the key is passed on as given.
				prefix = LNG.M(name, 0, index).ToLower();
				key = LNG.F(name, index + 1);
			}
			bool hasContext = (this.httpContext != null);
			if(hasContext) {
				Lfs request = this.httpContext.f();
				bool noPrefix = prefix.Equals("");
				if(noPrefix) {
					// The whole name, not the key, is compared, so only an unprefixed body, in any
					// case, reads the request body. I/O failures become a CodedException.
					bool isBody = name.ToLower().Equals("body");
					if(isBody) {
						try {
							string body = request.p();
							return body;
						} catch(System.IO.IOException error) {
							throw new CodedException("_request.body", "Could not read request body." + LkV.U(error));
						}
					}
					value = request.H(key);
				} else {
					// Both qstring and querystring read the query string.
					bool isQueryString = prefix.Equals("qstring") || prefix.Equals("querystring");
					if(isQueryString) {
						value = request.f(key);
					} else {
						bool isForm = prefix.Equals("form");
						if(isForm) {
							value = request.B(key);
						} else {
							bool isServer = prefix.Equals("server");
							if(isServer) {
								value = request.t(key);
							} else {
								// auth and other each answer a single key, compared
								// case-insensitively, and give null for any other key. An unknown
								// prefix also gives null.
								bool isAuth = prefix.Equals("auth");
								if(isAuth) {
									bool isAuthenticated = key.ToLower().Equals("isauthenticated");
									if(isAuthenticated) {
										value = string.Concat(request.A());
									}
								} else {
									bool isOther = prefix.Equals("other");
									if(isOther) {
										bool isApplicationPath = key.ToLower().Equals("applicationpath");
										if(isApplicationPath) {
											string applicationPath = request.X();
											if(applicationPath == null) {
												applicationPath = "";
											}
											value = applicationPath;
										}
									}
								}
							}
						}
					}
				}
			}
			return value;
		}

		public override LGY ve(string filter, bool option){
			bool noFilter = (filter == null);
			if(noFilter) {
				filter = "*";
			}
			LGY names = new LGY();
			// Names are listed in a fixed order: query keys, form keys, server keys, then body.
			// Each carries its prefix and is checked against the filter. auth: and other: names
			// are never listed.
			string[] others = new string[]{"body"};
			if(this.httpContext != null) {
				string[] queryKeys = this.httpContext.f().f();
				int j;
				for(j = 0; j < queryKeys.Length; j++) {
					string entry = "qstring:" + queryKeys[j];
					bool matches = Lmm.V(entry, filter);
					if(matches) {
						names.Add(entry);
					}
				}
				string[] formKeys = this.httpContext.f().C();
				int l;
				for(l = 0; l < formKeys.Length; l++) {
					string entry = "form:" + formKeys[l];
					bool matches = Lmm.V(entry, filter);
					if(matches) {
						names.Add(entry);
					}
				}
				string[] serverKeys = this.httpContext.f().j();
				int m;
				for(m = 0; m < serverKeys.Length; m++) {
					string entry = "server:" + serverKeys[m];
					bool matches = Lmm.V(entry, filter);
					if(matches) {
						names.Add(entry);
					}
				}
				int n;
				for(n = 0; n < others.Length; n++) {
					string entry = others[n];
					bool matches = Lmm.V(entry, filter);
					if(matches) {
						names.Add(entry);
					}
				}
			}
			LGY result = names;
			return result;
		}

		public override void vS(string name, string value) {
			string key = name;
			int index = name.IndexOf(':');
			if(index != - 1) {
				key = LNG.F(name, index + 1);
			}
			// The prefix, if any, is ignored. Only a key equal to transfer is accepted, and any
			// other key throws.
			bool isTransfer = key.Equals("transfer");
			if(isTransfer) {
				bool hasContext = (this.httpContext != null);
				if(hasContext) {
					this.httpContext.f().C(value);
				}
			} else {
				throw new CodedException("rsb:item", "You cannot set this attribute of the http request.");
			}
		}

	}
}
