namespace dno150U
{
	using System;
	using System.Windows.Forms;
	using System.Xml.Schema;

    /// <summary>Session Information</summary>
	internal sealed class SessionInfo {
		/// <summary>
		/// Session id: the connection hash before login, the login cookies afterwards.
		/// </summary>
		public string r;
		public string F;
		public string s;
		/// <summary>
		/// Expiration in DateTime ticks; -1 marks a session never logged in.
		/// </summary>
		public long a;
		/// <summary>
		/// True while a caller holds this entry.
		/// </summary>
		public bool N;
		
		/// <summary>Class constructor.</summary>
        /// <param name="sessionId">The SessionID.</param>
        /// <param name="user">The user name.</param>
        /// <param name="accountId">The Account ID.</param>
        /// <param name="expiration">The session expiration time in ticks.</param>
        /// <param name="inUse">Indicates if the session is in use.</param>
		public SessionInfo(string sessionId, string user, string accountId, int expiration, bool inUse) {
			r = sessionId;
			F = user.ToLower();
			s = accountId;
			a = expiration;
			N = inUse;
		}
	}
}
