/*
 * Builds a digest-style authentication reply from server challenges. ParseChallenge is called once
 * per server message. The first call reads the challenge fields and may derive a new client value,
 * m_sAuth, from them. The second call keeps rspauth, and later calls only advance the stage
 * counter. Format then feeds those fields, together with the user, password and authzid, through
 * several passes over one reused ByteBuffer2. It yields a comma-separated list of username, realm,
 * nonce, cnonce, nc, qop, digest-uri, response and charset. Every byte transform goes through one
 * static Base64Transform that all instances share behind a lock.
 */
using System;
using System.Globalization;
namespace QueryRewriting {
internal sealed class DigestAuthenticator : CredentialFormatter
    {
        #region Private Member Variables

        // MD5
        private int m_iResponseFlag = 1;
        /// <summary>
        /// Written at the start of the second field group in Format, ahead of the digest URI.
        /// </summary>
        private string m_sHttpMethod = "AUTHENTICATE";
        private string m_sDigestUri = "";
        private String m_sRealm = "";
        private String m_sNonce = "";
        private String m_sOpaque = "";
        private String m_sAlgorithim = "MD5";
        private String m_sQop = "";
        /// <summary>
        /// Sent as the cnonce. A leading "*" stops ParseChallenge from replacing it, and Format
        /// strips that marker before use.
        /// </summary>
        private String m_sAuth = "";
        private String m_sCharset = "utf-8";
        /// <summary>
        /// The nc value for the next Format call. It is post-incremented there, so the first call
        /// after a reset sends 1, the next sends 2, and so on.
        /// </summary>
        private int m_iNonceCounter = 1;
        /// <summary>
        /// Appended to the second field group only in Format's auth-int/auth-conf branch.
        /// </summary>
        private String empty_md5 = "00000000000000000000000000000000";
        private String m_sAuthInfo = "";

        /// <summary>
        /// Separator written between the fields that Format collects before each transform pass.
        /// </summary>
        private static Byte[] SEMICOLON = {0x3A};

        /// <summary>
        /// Shared by every instance. Each use configures and runs it inside lock (m_transform), so
        /// two threads can't interleave their call sequences.
        /// </summary>
        private static Base64Transform m_transform;

        #endregion

        #region Static Constructor

        /// <summary>
        /// Creates and prepares the shared transform once, before any member of the type is used.
        /// </summary>
        static DigestAuthenticator() {
            m_transform = new Base64Transform(null, new object());
            m_transform.aJ(false);
        }

        #endregion

        #region MakeStringUTF8Encoded

        /// <summary>
        /// ParseChallenge uses this when base.Mode is not -1. The string becomes bytes through
        /// StringHelper2.Gf, goes through ToUnidirectionalStep2, and comes back as a string through
        /// StringHelper2.GA in the same charset.
        /// </summary>
        private static String MakeStringUTF8Encoded(int nonceCount, String data, String charset) {
            byte[] encodededtoken = StringHelper2.Gf(data, charset);
            String strEncoded = MakeUTF8Encoded(nonceCount, encodededtoken, charset);
            return strEncoded;
        }

        #endregion

        #region MakeUTF8Encoded

        private static String MakeUTF8Encoded(int nonceCount, Byte[] token, String charset) {
            token = ToUnidirectionalStep2(nonceCount, token);
            String strEncoded = StringHelper2.GA(token, charset);
            return strEncoded;
        }

        #endregion

        #region ToUnidirectionalStep2

        /// <summary>
        /// Despite its parameter name, the only caller passes base.Mode here, not the nc counter.
        /// </summary>
        private static Byte[] ToUnidirectionalStep2(int nonceCount, Byte[] token) {
		// Variables
		Byte[] myVal = null;

		// The four calls must run as one unit. Without the lock, another thread's q or H call
		// could land between this thread's setup and its result read.
		lock (m_transform) {
			m_transform.q(nonceCount);
			m_transform.H(token);
			m_transform.aq(1);
			myVal = m_transform.H();
		}

		return myVal;
        } // ToUnidirectionalStep2

        #endregion

        #region MakeHex

        private static String MakeHex(int nonceCount, Byte[] token, String charset) {
            token = ToUnidirectional(nonceCount, token);
            String strHex = StringHelper2.GA(token, charset);
            return strHex;
        }

        #endregion

        #region ToUnidirectional

        /// <summary>
        /// Same locked pattern as ToUnidirectionalStep2, but with S, aq(2) and W(). Format calls it
        /// with 8, 6 or -1 through the Step3 wrappers, and with base.Mode for the final output.
        /// </summary>
        private static Byte[] ToUnidirectional(int nonceCount, Byte[] token) {
		// Variables
		Byte[] myVal = null;

		lock (m_transform) {
			m_transform.q(nonceCount);
			m_transform.S(token);
			m_transform.aq(2);
			myVal = m_transform.W();
		}

		return myVal;
        } // ToUnidirectional

        #endregion

        #region ToUnidirectionalStep3

        /// <summary>
        /// Fixed form that always passes 8. Format nests it around the iIndex form.
        /// </summary>
        private static Byte[] ToUnidirectionalStep3(Byte[] token) {
            Byte[] arrToReturn = ToUnidirectional(8, token);
            return arrToReturn;
        }

        #endregion

        #region ToUnidirectionalStep3

        private static Byte[] ToUnidirectionalStep3(int nonceCount, Byte[] token) {
            Byte[] arrToReturn = ToUnidirectional(nonceCount, token);
            return arrToReturn;
        }

        #endregion

        #region GetServerAuthInfo

        public String GetServerAuthInfo() {
		return m_sAuthInfo;
        } // GetServerAuthInfo

        #endregion

        #region SetRequestUri

        /// <summary>
        /// Replaces the cnonce and restarts nc at 1. ParseChallenge calls this with a derived value
        /// unless the current value begins with "*".
        /// </summary>
        public void SetRequestUri(String Challenge){
		m_sAuth = Challenge;
		m_iNonceCounter = 1;
        } // SetRequestUri

        #endregion

        #region SetDigestUri

        public void SetDigestUri(String DigestUri) {
            m_sDigestUri = DigestUri;
        } // SetDigestUri

        #endregion

        #region ParseChallenge

        public void ParseChallenge(String sTmp) {

		// An empty message returns before m_iResponseFlag advances, so it does not use up a
		// parsing stage.
		if (sTmp.Length == 0) return;

		String sChallenge = sTmp;
		// When base.Mode is not -1, the challenge is first run through the shared transform with
		// Mode as the setting. This matches the last step of Format.
		if(base.Mode != -1) {
			sChallenge = MakeStringUTF8Encoded(base.Mode, sChallenge, m_sCharset);
		}

		// Challenge response parser
		ObjectList2 sorted = SoapNode.S(sChallenge, ',');

		// m_iResponseFlag starts at 1. Stage 1 reads the challenge fields, stage 2 reads rspauth,
		// and any higher value parses nothing.
		if(m_iResponseFlag == 1){
			m_sCharset = SoapNode.k(sorted, "charset");
			m_sQop = SoapNode.k(sorted, "qop");
			m_sAlgorithim = SoapNode.k(sorted, "algorithm");
			// A challenge without an algorithm is treated as MD5.
			if (m_sAlgorithim.Length == 0){
				m_sAlgorithim = "MD5";
			} // if

			m_sRealm = SoapNode.k(sorted, "realm");
			m_sNonce = SoapNode.k(sorted, "nonce");
			m_sOpaque = SoapNode.k(sorted, "opaque");

			// Of the entries StringHelper2.U returns for the "," separator, the first exactly
			// equal to auth or auth-int is kept. For "auth-conf,auth-int,auth" that is auth-int.
			// With no match, m_sQop is left empty.
			if (m_sQop.Length > 0){
				String strQop = m_sQop;
				String[] qop;
				qop = StringHelper2.U(strQop, ",", true);
				m_sQop = "";
				for (int i = 0; i < qop.Length; i++) {
					// MD5: Select first option that supports Authentication
					if (qop[i].Equals("auth") || qop[i].Equals("auth-int")){
						m_sQop = qop[i];
						break;
					}//if
				}
			}
			// When no qop was usable and the algorithm begins with md5 in any case, qop falls back
			// to auth.
			if (m_sQop.Length == 0 && m_sAlgorithim.ToLower(CultureInfo.InvariantCulture).StartsWith("md5", StringComparison.Ordinal)) m_sQop = "auth";
			// A new cnonce is derived only when there is a qop and the caller has not pinned
			// m_sAuth with a leading "*".
			if (m_sQop.Length > 0 && !m_sAuth.StartsWith("*", StringComparison.Ordinal)){
				ByteBuffer2 authBuf = new ByteBuffer2();

				authBuf.W(m_sCharset);
				authBuf.l(m_sQop);
				authBuf.l(m_sAlgorithim);
				authBuf.l(m_sRealm);
				authBuf.l(m_sNonce);
				authBuf.l(m_sOpaque);
				authBuf.A(ArrayUtil.t());

				// The field bytes go through ToUnidirectional with setting 6, then MakeHex applies
				// setting 1. SetRequestUri also resets nc to 1.
				SetRequestUri(MakeHex(1, ToUnidirectionalStep3(6, authBuf.b()), m_sCharset));
			} // if

		}else if(m_iResponseFlag == 2) {
			// Stage 2 keeps only rspauth, which GetServerAuthInfo returns.
			m_sAuthInfo = SoapNode.k(sorted, "rspauth");
		} // else

		// Advances even when a stage parsed nothing, so after stage 2 later calls have no effect.
		m_iResponseFlag++;

        } // ParseChallenge

        #endregion

        #region Format

        public override string Format(string user, string password, string authzid) {
		String auth = m_sAuth;
		// Drops the "*" pin marker so only the value itself is sent and mixed in.
		if (auth.StartsWith("*", StringComparison.Ordinal)) {
			auth = StringHelper2.Gb(auth, 1);
		}

		// The counter goes through StringHelper2.Gj with width 4 and then ToUnidirectional with
		// setting 8. The post-increment makes each Format call use the next number.
		byte[] nonceCount = ToUnidirectional(8, StringHelper2.Gj(m_iNonceCounter++, 4));

		// Stays -1 for algorithms not starting with MD5, and that -1 is passed on as the transform
		// setting.
		int iIndex = -1;
		if (m_sAlgorithim.ToUpper(CultureInfo.InvariantCulture).StartsWith("MD5", StringComparison.Ordinal)) {
			iIndex = 6;
		}

		// First group, in the challenge charset: user, realm and password, separated by SEMICOLON.
		ByteBuffer2 a1 = new ByteBuffer2();
		a1.W(m_sCharset);
		a1.l(user);
		a1.q(SEMICOLON);
		a1.l(m_sRealm);
		a1.q(SEMICOLON);
		a1.l(password);
		// In the md5-sess branch, the first group is replaced by its transformed form plus nonce,
		// cnonce and, when it is non-empty, authzid. Outside this branch authzid is never used.
		if (StringHelper2.GM(m_sAlgorithim, "md5-sess")) {
			a1.Y(ToUnidirectionalStep3(iIndex, a1.b()));
			a1.q(SEMICOLON);
			a1.l(m_sNonce);
			a1.q(SEMICOLON);
			a1.l(auth);
			if (authzid != null && authzid.Length > 0) {
				a1.q(SEMICOLON);
				a1.l(authzid);
			}
		}
		// Kept before the same ByteBuffer2 object is reused for the method and URI group.
		byte[] a1Hash = a1.b();

		a1.c(m_sHttpMethod);
		a1.q(SEMICOLON);
		a1.l(m_sDigestUri);
		// In the auth-int/auth-conf branch, empty_md5 is added as a third field of this group.
		if (StringHelper2.GM(m_sQop, "auth-int") || StringHelper2.GM(m_sQop, "auth-conf")) {
			a1.q(SEMICOLON);
			a1.l(empty_md5);
		}
		byte[] a2 = a1.b();

		// Each earlier group goes through the iIndex setting and then setting 8. These are joined
		// with nonce, nc, cnonce and qop, and the joined whole gets the same double pass to form
		// the response.
		a1.Y(ToUnidirectionalStep3(ToUnidirectionalStep3(iIndex, a1Hash)));
		a1.q(SEMICOLON);
		a1.l(m_sNonce);
		a1.q(SEMICOLON);
		a1.q(nonceCount);
		a1.q(SEMICOLON);
		a1.l(auth);
		a1.q(SEMICOLON);
		a1.l(m_sQop);
		a1.q(SEMICOLON);
		a1.q(ToUnidirectionalStep3(ToUnidirectionalStep3(iIndex, a2)));
		byte[] response = ToUnidirectionalStep3(ToUnidirectionalStep3(iIndex, a1.b()));

		// The output list always carries username, realm, nonce, cnonce, nc, response and charset.
		// qop and digest-uri appear only when they are non-empty.
		a1.c("username=\"" + user + "\"");
		a1.l(",realm=\"" + m_sRealm + "\"");
		a1.l(",nonce=\"" + m_sNonce + "\"");
		a1.l(",cnonce=\"" + auth + "\"");
		a1.l(",nc=").q(nonceCount);
		if (m_sQop.Length > 0) {
			a1.l(",qop=" + m_sQop);
		}
		if (m_sDigestUri.Length > 0) {
			a1.l(",digest-uri=\"" + m_sDigestUri + "\"");
		}
		a1.l(",response=").q(response);
		a1.l(",charset=" + m_sCharset);
		// When base.Mode is not -1, the finished list goes through the shared transform with Mode
		// before it is returned as a string.
		if (base.Mode != -1) {
			a1.Y(ToUnidirectional(base.Mode, a1.b()));
		}

		String result = a1.J();
		return result;
        } // Format

        #endregion

	}
}
