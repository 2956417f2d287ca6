/*
 * Three helpers around query comparisons and a web-service session. NBh reads a comparison and
 * records column or parameter details in its R and P maps. NBc rewrites a comparison so its column
 * sides refer to two given tables. NBY sends certain procedures and SSO authentication to brd, and
 * its Fe check decides whether a session is released, refreshed or re-authenticated. Fe ties the
 * session to a key that Y builds from connection properties and sessionparameters; when the stored
 * identifier differs, o blanks the persisted values first.
 */
using System;

namespace owo240q {
	internal sealed class NBh : ems {

		/// <summary>
		/// Built from the source in the constructor; it turns a literal constant into the string
		/// stored in eYv.o.
		/// </summary>
		private mek literalFormatter;
		public msi<string, eYv> R = new msi<string, eYv>();
		public msi<string, eYf> P = new msi<string, eYf>();

		public NBh(aT source)
			: base() {
			literalFormatter = new mek(eYJ.E(source));
			literalFormatter.lc(RYu.V);
		}

		/// <summary>
		/// Finds the column, parameter and literal sides of one comparison, whichever operand order
		/// is used, then adds one eYv to R for that column or parameter. A constant for which v()
		/// holds, set against a column, goes into P instead.
		/// </summary>
		public void Wn(epk resolver, eLm comparison) {
			eYO left = comparison.Y();
			eYO right = comparison.S();
			mRk column = null;
			mBc parameter = null;
			mBc literal = null;

			if (left is eLs) {
				eLs columnRef = (eLs)left;
				column = resolver.w(columnRef);
				if (right is mBc) {
					mBc constant = (mBc)right;
					if (constant.kV()) {
						literal = constant;
					} else if (constant.v()) {
						P.P(constant.w(), new eLs(columnRef.T(), (eYO)constant));
					}
				}
			} else if (right is eLs) {
				eLs columnRef = (eLs)right;
				column = resolver.w(columnRef);
				if (left is mBc) {
					mBc constant = (mBc)left;
					if (constant.kV()) {
						literal = constant;
					} else if (constant.v()) {
						P.P(constant.w(), new eLs(columnRef.T(), (eYO)constant));
					}
				}
			} else if (left is mBc && right is mBc) {
				mBc leftConstant = (mBc)left;
				mBc rightConstant = (mBc)right;
				if (leftConstant.v() && right.kV()) {
					parameter = leftConstant;
					literal = rightConstant;
				} else if (rightConstant.v() && left.kV()) {
					parameter = rightConstant;
					literal = leftConstant;
				}
			}

			if (column != null) {
				// The first comparison seen for a column name wins; later ones for the same name
				// add nothing to R.
				if (R.ContainsKey(column.w()))
					return;
				eYv info = new eYv();
				info.coa = column.bK();
				info.w = column.w();
				// This default comes from column.f() and is replaced by sf_numeric_precision when
				// that property exists. For example, f() of 10 with a precision of "18" leaves y
				// as "18".
				info.y = "" + column.f();
				info.t = column.nn("sf_internaltype");
				if (literal != null)
					info.o = literalFormatter.ml(literal);
				if (column.bj()) {
					info.g = column.nn("sf_autoincrement");
				}
				string precision = column.nn("sf_numeric_precision");
				string scale = column.nn("sf_numeric_scale");
				if (precision != null) {
					info.y = precision;
				}
				if (scale != null) {
					info.C = scale;
				}
				R.P(info.w, info);
			} else if (parameter != null) {
				if (R.ContainsKey(parameter.w()))
					return;
				eYv info = new eYv();
				info.coa = false;
				info.w = parameter.w();
				// The parameter's type is derived from the paired literal, because the parameter
				// has no column to read a type from.
				info.t = vN.m(literal.P());
				if (literal != null)
					info.o = literalFormatter.ml(literal);
				R.P(info.w, info);
			}
		}
	}
	internal sealed class NBc : aX {

		private mBp firstTable;
		private mBp secondTable;

		public NBc(mBp first, mBp second)
			: base() {
			firstTable = first;
			secondTable = second;
		}
		/// <summary>
		/// The side that held a v() constant becomes firstTable's column, and the column side
		/// becomes secondTable's. So col = v-constant gives second.col op first.col, and v-constant
		/// = col gives first.col op second.col. A kV() constant stays a value compared with
		/// secondTable's column. Anything else goes to base.Wr.
		/// </summary>
		protected override eYz Wr(eYz expression) {
			if (expression is eLm) {
				eLm comparison = (eLm)expression;
				eYO left = comparison.Y();
				eYO right = comparison.S();
				if (left is eLs) {
					if (right is mBc) {
						eLs columnRef = (eLs)left;
						mBc constant = (mBc)right;
						if (constant.v()) {
							return new eLm((eYO)new eLs(secondTable, columnRef.T()), comparison.h(), (eYO)new eLs(firstTable, columnRef.T()));
						} else if (constant.kV()) {
							return new eLm((eYO)new eLs(secondTable, columnRef.T()), comparison.h(), (eYO)constant);
						}
					}
				} else if (right is eLs) {
					if (left is mBc) {
						eLs columnRef = (eLs)right;
						mBc constant = (mBc)left;
						if (constant.v()) {
							return new eLm((eYO)new eLs(firstTable, columnRef.T()), comparison.h(), (eYO)new eLs(secondTable, columnRef.T()));
						} else if (constant.kV()) {
							return new eLm((eYO)new eLs(secondTable, columnRef.T()), comparison.h(), (eYO)constant);
						}
					}
				} else if (left is mBc) {
					if (right is mBc) {
						mBc leftConstant = (mBc)left;
						mBc rightConstant = (mBc)right;
						if (leftConstant.v() && right.kV()) {
							// With two constants, the v() one becomes a column on secondTable
							// named by its w().
							return new eLm((eYO)new eLs(secondTable, leftConstant.w()), comparison.h(), right);
						} else if (rightConstant.v() && left.kV()) {
							return new eLm((eYO)new eLs(secondTable, rightConstant.w()), comparison.h(), left);
						}
					}
				}
			}
			return base.Wr(expression);
		}
	}
	internal sealed class NBY : ze {
		#region Constructors

		public NBY(@is webService, kp provider, eJs winFunc)
			: base(webService, provider, winFunc) {
			// Each RLD.w name is registered under itself, and each well-formed "name=value" pair
			// in sessionparameters is registered as "_persist_name". Pieces that do not split into
			// exactly two parts are skipped.
			for (int i = 0; i < RLD.w.Length; i++) {
				brp.P(RLD.w[i], RLD.w[i]);
			}

			string sessionParameters = webService.dd("sessionparameters");
			if (!JQ.Wx(sessionParameters)) {
				string[] parameterArray = JQ.Yg(sessionParameters, true, ";");
				for (int i = 0; i < parameterArray.Length; i++) {
					string[] propStr = JQ.Yg(parameterArray[i], true, "=");
					if (propStr.Length != 2) {
						continue;
					}
					brp.P("_persist_" + propStr[0], "_persist_" + propStr[0]);
				}
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// These four procedure names are handled by brd; all others go to the base class.
		/// </summary>
		public override mRY[] QH(string oAuthVerifier, string schema, string procedureName) {
			if (JQ.IM(procedureName, "GetSSOAuthorizationURL") ||
				JQ.IM(procedureName, "GetOAuthAccessToken") ||
				JQ.IM(procedureName, "GetOAuthAuthorizationURL") ||
				JQ.IM(procedureName, "RefreshOAuthAccessToken")) {
				return brd.QH(oAuthVerifier, schema, procedureName);
			} else {
				return base.QH(oAuthVerifier, schema, procedureName);
			}
		}

		/// <summary>
		/// The method name is read from whichever settings the authentication type uses. It stays
		/// null for other types or missing settings, so those go to the base class.
		/// </summary>
		public override Xf Qg(sR transaction, mRD targetTable, int actionType) {
			string authMethod = null;
			ezh setting = transaction.ll().m();
			meB authenticationType = setting.h();
			if (authenticationType == meB.OAuth && setting.SD() != null) {
				authMethod = setting.SD().E();
			} else  if (authenticationType == meB.ClientCredentials &&  setting.SW() != null) {
				authMethod = setting.SW().f();
			} else if (authenticationType == meB.JWT) {
				authMethod = meY.c(new mBa(setting.u())).v();
			}
			if (JQ.IM(authMethod, "GetSSOAuthorizationURL")) {
				return brd.Qg(transaction, targetTable, actionType);
			} else {
				return base.Qg(transaction, targetTable, actionType);
			}
		}
		/// <summary>
		/// An identifier mismatch is checked first. Only when the base result is NO_CHANGE does
		/// token age decide between refresh and re-authentication.
		/// </summary>
		protected internal override ze.rM Fe() {
			ze.rM returnCode = ze.rM.NO_CHANGE;
			{
				string key = brf.dd("_persist_sessionidentifier");
				// An empty stored identifier never triggers a release. Y returns "" on failure, so
				// a non-empty identifier then counts as a mismatch.
				if (!JQ.Wx(key) && !JQ.IM(key, Y(brf))) {
					o(brf);
					returnCode = ze.rM.RELEASE_CONNECTION;
				} else {
					returnCode = base.Fe();
					if (returnCode == ze.rM.NO_CHANGE) {
						// Int64.Parse throws if either persisted value is missing or not numeric.
						// The timestamp is compared in milliseconds, since validity is multiplied
						// by 1000.
						long validity = Int64.Parse(brf.dd("_persist_mastervalidityinseconds"));
						long lastSuccessOperation = Int64.Parse(brf.dd("_persist_credentials_timestamp"));
						long curTime = Rfc.b();
						long validityInMilliSec = (long)validity * 1000;
						long alreadyPassed = curTime - lastSuccessOperation;
						// For 3600 s validity (3,600,000 ms), action starts after 3,240,000 ms
						// elapsed (90%). For 60 s, the under-10,000 ms-left rule starts it after
						// 50,000 ms. Within 2,000 ms past expiry a refresh is tried; later,
						// re-authentication.
						if (alreadyPassed > ((double)validityInMilliSec) * 0.9
								|| validityInMilliSec - alreadyPassed < 10000) {
							if (alreadyPassed < validityInMilliSec + 2000) {
								returnCode = ze.rM.REFRESH_TOKEN;
							} else {
								returnCode = ze.rM.REAUTHENTICATE;
							}
						}
					}
				}

			}
			return returnCode;
		}
		#endregion

		#region Static
		/// <summary>
		/// Values of RLD.q properties are joined in order; null or empty values are skipped, and
		/// non-strings add their hash code. The values of the sessionparameters pairs follow. Any
		/// exception yields "".
		/// </summary>
		public static string Y(ii webService) {
			string sessionKey = "";
			eOG keyBuilder = new eOG();
			try {
				for (int i = 0; i < RLD.q.Length; i++) {
					object propValue = webService.dd(RLD.q[i]);
					if (propValue == null || "".Equals(propValue)) {
						continue;
					}
					if (propValue is string) {
						keyBuilder.N((string)propValue);
					} else {
						keyBuilder.N("" + (propValue).GetHashCode());
					}
				}
				string sessionParameters = webService.dd("sessionparameters");
				if (!JQ.Wx(sessionParameters)) {
					string[] parameterArray = JQ.Yg(sessionParameters, true, ";");
					for (int i = 0; i < parameterArray.Length; i++) {
						string[] propStr = JQ.Yg(parameterArray[i], true, "=");
						if (propStr.Length != 2) {
							continue;
						}
						keyBuilder.N(propStr[1]);
					}
				}
				sessionKey = keyBuilder.K();
			} catch (Exception) {
				//ignored
			}
			return sessionKey;
		}

		/// <summary>
		/// Every key that store.dB returns for "_persist_" is set to "", and the enumerator is
		/// disposed even if a write throws.
		/// </summary>
		public static void o(vc store) {
			epX<string> persisted = store.dB("_persist_");
			Rup<string> keys = persisted.R();
			try {
				while (keys.MoveNext()) {
					store.AZ(keys.Current, "");
				}
			} finally {
				if (keys != null) {
					((IDisposable)keys).Dispose();
				}
			}
		}
		#endregion
	}
}
