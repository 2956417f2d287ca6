/*
 * Sends an authenticated JSON request, repeated page by page when _responseTransferEncoded is set,
 * and streams each body into a JSON client that reports rows to the caller's listener. MoY also
 * handles the connection callbacks. A status of 400 or more stops body data from reaching the
 * client, and parse errors are held in _jsonClientError and thrown once the call returns. MoS
 * wraps the listener to count completed documents and read @total.
 */
using System;

using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.Exceptions;
using EvdeFen.ODBCm.Http;

namespace jwo220B
{
	internal sealed class MoS : MN {
		private MoY _executer;
		private MN _subclassListener;
		public int totalSizeParam;
		public int reportedTotalSize;

		public MoS(MoY executorMethod,MN listenerSubClass) {
			_executer = executorMethod;
			_subclassListener = listenerSubClass;
			totalSizeParam = 0;
			reportedTotalSize = 0;
		}

		public void ql(JGI method) {
			JID completedJson = method.Nx();
			// Counts completed documents; k sends this count as the next request's offset.
			totalSizeParam++;
			if (!tx.hB(completedJson.aN("@total"))) {
				reportedTotalSize = tx.Ys(completedJson.aN("@total"),0);
			}
			_subclassListener.ql(method);
		}
	}
	internal class MoY : JC, JS
	{
		public System.Exception _jsonClientError;
		private KJ _jsonClient;
		private DZ _jsonUtility = new DZ();
		public bool _cachedWorkdayConnection = false;
		public bool _responseTransferEncoded = false;

		public void k(JGI args, JID json, MN listener, qCC<String> columns, JhN errorHandler,int connMode) {
			String inToken = json.aN("token");
			if (tx.hB(inToken)) throw MfS.s("", "No access token could be found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.");
			String url = json.aN("URL");

			// Modes 2 and 3 both use KK; every mode except 3 calls y(false).
			if (connMode == 2 || connMode == 3) {
				_jsonClient = new KK(args);
				((KK)_jsonClient).B(true);
				((KK)_jsonClient).T(false);
				if (connMode==2)
					_jsonClient.y(false);
			} else {
				_jsonClient = new KJ(args);
				_jsonClient.y(false);
			}
			
			MoS mySubListener;

			if (_responseTransferEncoded) {
				mySubListener = new MoS(this,listener);
				_jsonClient.Q(mySubListener);
			} else {
				mySubListener = null;
				_jsonClient.Q(listener);
			}			
			_jsonClient.e(columns);

			if (errorHandler == null) errorHandler = new JhN();
			errorHandler.F("/errors/error","@errors.error");
			errorHandler.F("/error","@error");
			errorHandler.F("/code", "@errorcode");
			// In paged mode only, "/total" is mapped to "@total", the property MoS reads.
			if (_responseTransferEncoded)
				errorHandler.F("/total", "@total");
			_jsonClient.qK(errorHandler);

			// Paging repeats until the completed-document count reaches the reported total: with
			// @total 3 and one document per response, offsets 0, 1 and 2 are sent.
			do {
				MD req = new MD(json);
				req.St("application/json; charset=utf-8");
				req.SS("Bearer "+ inToken);
				if (_responseTransferEncoded) {
					req.BR(MoD.buildFullURL(url, mySubListener.totalSizeParam));
				} else {
					req.BR(url);
				}

				JW conn = new JW(req);
				conn.B(this);				//callbacks
				try {
					conn.g();
				} catch (System.Exception jsonConnException) {
					// On connection failure the buffered body still reaches the client under
					// "/json". With the cached-connection flag set, the exception is not stored
					// and not rethrown.
					String errorJSON = _jsonUtility.B();
					_jsonClient.R(errorJSON, "/json");
					if (!_cachedWorkdayConnection) _jsonClientError = jsonConnException;
				} finally {
					conn.v();
				}
				if ((_jsonClientError) != null) throw _jsonClientError;
				_jsonClient.I();
				_jsonClient.X();
			} while (_responseTransferEncoded && mySubListener.totalSizeParam < mySubListener.reportedTotalSize);
		}
		private bool _anyErrors = false;
		public void f(int iChunkNumber, string sData) { }
		public void S(string sName, int iCode, string sDescription) { }
		public void P(int iCode, string sDescription) { }
		public void o(int iNewValue) { }
		public void a(int iType, string sHeaderInfo) { }
		public void C(int iType, string sName, String sValue) { }
		public void W(string sProperty, bool[] bCancel) { }
		public void J(string sProtocol, string sVersion, string sResponseCode, string sPhrase, String sCookies, bool bResponse2xx) { }
		public void q(byte[] sData, string sURL, String sCookies, string sHost, bool[] bCancel) { }
		public void f(string sValue) { }
		public void P(int iError) { }
		public void N(string sName, string sValue) {
			// The response content type is passed to the client, which is cast to Kq.
			if (sName.ToLower().Equals("content-type")) {
				((Kq)_jsonClient).e(sValue);
			}
		}
		public void r(string sName, int iCode, String sDescription) {
			// Sets _anyErrors, which q checks before forwarding data.
			if (iCode >= 400 ) {
				_anyErrors = true;
			}
		}

		public void q(int iMessage, long lParam, int iParam2, byte[] sData) {
			// Message 1 carries body bytes: they are buffered, and the buffer text is forwarded
			// only while no error status has been seen. A UV raised here is stored and thrown
			// later by k.
			if (iMessage == 1) {
				try {
					_jsonUtility.p(sData);
					if (!_anyErrors) {
						_jsonClient.s(_jsonUtility.B());
					}
				} catch (UV de) {
					_jsonClientError = de;
				}
			}
		}
	}
}
