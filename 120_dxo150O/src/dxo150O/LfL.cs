/*
 * Exposes the HTTP response as an item named _response, acting through the object returned by
 * httpContext.l(). vS turns names into response actions: headers, status, redirect, sending a file
 * and buffering. vC reads back only the redirect and buffer values. Without an HTTP context, sets
 * do nothing and reads return null.
 */
using System;
using System.Web;
using System.IO;

namespace dxo150O {
	internal sealed class LfL : LVh {
		public string T = "*";
		private LOW scope = null;
		private LfA httpContext = null;

		public LfL(LOW context) {
			scope = context;
			httpContext = LBO.N();
			g = "_response";
		}

		public override LVs vo(string filter, bool option) {
			LfL child = new LfL(scope);
			child.T = filter;
			LVs result = child;
			return result;
		}

		public override string vC(string name, bool option) {
			string key = name;
			// Anything up to the first ':' is dropped, so x:redirect and redirect are read alike.
			// The key comparison is case-sensitive.
			int index = name.IndexOf(':');
			string value = null;
			if(index != - 1) {
				key = LNG.F(name, index + 1);
			}
			bool isRedirect = key.Equals("redirect");
			if(isRedirect) {
				bool hasContext = (httpContext != null);
				if(hasContext) {
					value = httpContext.l().A();
				}
			} else {
				bool isBuffer = key.Equals("buffer");
				if(isBuffer) {
					bool hasContext = (httpContext != null);
					if(hasContext) {
						value = string.Concat(httpContext.l().W());
					}
				}
			}
			string result = value;
			return result;
		}

		public override LGY ve(string filter, bool option) {
			LGY names = new LGY();
			// Returns these four names whatever the filter or T is, so buffer and
			// statusdescription are not listed even though they are used by vC or vS.
			string[] attributes = new string[]{"writefile","header","redirect","statuscode"};
			int j;
			for(j = 0; j < attributes.Length; j++) {
				names.Add(attributes[j]);
			}
			LGY result = names;
			return result;
		}

		public override void vS(string name, string value) {
			string prefix = "";
			string key = name;
			int index = name.IndexOf(':');
			bool hasPrefix = (index != - 1);
			if(hasPrefix) {
				// Only the prefix is lowercased and the key keeps its case, so StatusCode matches
				// none of the branches below.
				prefix = LNG.M(name, 0, index).ToLower();
				key = LNG.F(name, index + 1);
			}
			// A header: prefix sets a header named by key, and the chain below still runs on the
			// same key; header:redirect would set a header and also redirect.
			bool isHeader = prefix.Equals("header");
			if(isHeader) {
				bool hasContext = (httpContext != null);
				if(hasContext) {
					httpContext.l().u(key, value);
				}
			}
			bool isStatusCode = key.Equals("statuscode");
			if(isStatusCode) {
				bool hasContext = (httpContext != null);
				if(hasContext) {
					httpContext.l().m((int)Lhx.x(value));
				}
			} else {
				bool isStatusDescription = key.Equals("statusdescription");
				if(isStatusDescription) {
					bool hasContext = (httpContext != null);
					if(hasContext) {
						httpContext.l().F(value);
					}
				} else {
					bool isRedirect = key.Equals("redirect");
					if(isRedirect) {
						bool hasContext = (httpContext != null);
						if(hasContext) {
							try {
								httpContext.l().S(value);
							} catch(System.IO.IOException error) {
								throw new CodedException("_response.redirect", "Could not redirect." + LkV.U(error));
							}
						}
					} else {
						bool isWriteFile = key.Equals("writefile");
						if(isWriteFile) {
							bool hasContext = (httpContext != null);
							if(hasContext) {
								// The value is resolved through LDC.U against the scope before
								// being written. I/O failures here and in redirect become
								// CodedExceptions tagged with the action name.
								string path = LDC.U(scope, value);
								try {
									httpContext.l().p(path);
								} catch(System.IO.IOException error) {
									throw new CodedException("_response.writefile", "Could not write the file to response." + LkV.U(error));
								}
							}
						} else {
							bool isBuffer = key.Equals("buffer");
							if(isBuffer) {
								bool hasContext = (httpContext != null);
								if(hasContext) {
									httpContext.l().q(Lhx.N(value));
								}
							}
						}
					}
				}
			}
		}
	}
}
