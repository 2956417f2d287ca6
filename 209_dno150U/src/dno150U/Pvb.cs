namespace dno150U
{
    using System;
    using System.CodeDom;
    using System.Threading;
    using System.Web;
    using System.Windows.Forms;
    using System.Xml.Schema;
    using System.Management;

	/// <summary>
	/// Contains all logic for managing NetSuite sessions.
	/// </summary>
	internal class Pvb {
		private static PeT<SessionInfo> sessions = new PeT<SessionInfo>();
		/// <summary>
		/// Every method that reads or changes the pool locks on this one shared string instance, so
		/// all instances of this class share one lock.
		/// </summary>
		private static string syncRoot = "";
		/// <summary>
		/// Session lifetime in minutes, used when the connection gives no numeric "sessiontimeout".
		/// </summary>
		private static int defaultSessionTimeout = 10;
		
		/// <summary>
		/// Removes the idle session of the connection's user and account from the pool, applying its cookies first.
		/// </summary>
		/// <param name="context"> - The connection object.</param>
		/// <param name="input"> - The NetSuite service caller.</param>
		public void r(PnY context, PbT input){
			POH languageService = (POH)context.Gx("language.service");
			PbT connection= languageService.Gb("_connection");
			string user= "";
			bool skip= Pcg.IY(connection.Gz("user"));
			if (!skip) {
				user= connection.Gz("user").ToLower();
			}
			string accountId= connection.Gz("accountid");

			string lockObject= null;
			bool lockTaken= false;
			try {
				System.Threading.Monitor.Enter(lockObject= syncRoot, ref lockTaken);
				SessionInfo session= null;
				int index= 0;
				// Only the first idle entry matching user and account is removed; entries in use
				// are never removed here.
				while (index < sessions.T()) {
					session= sessions.C(index);
					skip= !session.F.Equals(user)
							|| !session.s.Equals(accountId)
							|| session.N;
					if (!skip) {
						skip= Pcg.IY(session.r);
						if (!skip) {
							this.SetCookies(context, input, session.r);
						}
						// The entry is removed only after its cookies were applied, so the caller
						// keeps using that login after it leaves the pool.
						sessions.B(index);
						return;
					}
					index++;
				}
			}
			finally {
				skip= !lockTaken;
				if (!skip) {
					Monitor.Exit(lockObject);
				}
			}
		}
		
		/// <summary>Discards the saved session with the specified id.</summary>
		/// <param name="sessionId">- The session to discard.</param>
		public void M(string sessionId){
			string lockObject= null;
			bool skip= Pcg.IY(sessionId);
			if (!skip) {
				bool lockTaken= false;
				try {
					System.Threading.Monitor.Enter(lockObject= syncRoot, ref lockTaken);
					int index= 0;
					while (index < sessions.T()) {
						// Only the first entry with this id is removed; a null or empty id leaves
						// the pool untouched.
						skip= !sessions.C(index).r.Equals(sessionId);
						if (!skip) {
							sessions.L(index);	
							return;
						}
						index++;
					}
				}
				finally {
					skip= !lockTaken;
					if (!skip) {
						Monitor.Exit(lockObject);
					}
				}
			}
		}
		
		/// <summary>Resets a session by marking it as not in use, so it can be given to the next caller.</summary>
		/// <param name="sessionId">- The session to reset.</param>
		public void o(string sessionId){
			string lockObject= null;
			bool skip= Pcg.IY(sessionId);
			if (!skip) {
				bool lockTaken= false;
				try {
					System.Threading.Monitor.Enter(lockObject= syncRoot, ref lockTaken);
					int index= 0;
					while (index < sessions.T()) {
						// Clearing the busy flag is what lets the 500 ms poll in AcquireSession
						// hand the entry to a waiting caller.
						skip= !sessions.C(index).r.Equals(sessionId);
						if (!skip) {
							sessions.C(index).N= false;
							return;
						}
						index++;
					}
				}
				finally {
					skip= !lockTaken;
					if (!skip) {
						Monitor.Exit(lockObject);
					}
				}
			}
		}
		
		/// <summary>Initializes a session with NetSuite.</summary>
		/// <param name="context">- The connection object.</param>
		/// <param name="input">- The NetSuite service caller.</param>
		/// <returns>The active login session.</returns>
		public string k(PnY context, PbT input){
			POH languageService= (POH)context.Gx("language.service");
			PbT connection= languageService.Gb("_connection");
			string result= "";
			// The hash code of the connection stands in as the entry id until a real login returns
			// cookies, so an entry whose id still equals it has never logged in.
			string connectionId= System.Convert.ToString(connection.GetHashCode());
			SessionInfo session= null;
			bool skip;
			// Without "usesessions" set to true no pooling happens and an empty string is
			// returned.
			skip= Pcg.IY(connection.Gz("usesessions")) || !Pcg.L(connection.Gz("usesessions"), false);
			if (!skip) {
				int timeout= -1;
				skip= Pcg.IY(connection.Gz("timeout"));
				if (!skip) {
					timeout= Pcg.Ij(connection.Gz("timeout"));
				}
				session= AcquireSession(context, connectionId, timeout);
				try {
					int sessionTimeout= defaultSessionTimeout;
					skip= Pcg.IY(connection.Gz("sessiontimeout"));
					if (!skip) {
						skip= !Pcg.IW(connection.Gz("sessiontimeout"));
						if (!skip) {
							sessionTimeout= Pcg.Ij(connection.Gz("sessiontimeout"));
						}
					}
					int comparison= -1;
					// An expiration of -1 means never logged in, so comparison stays -1 and a
					// login is forced.
					skip= session.a <= -1;
					if (!skip) {
						DateTime now= new DateTime();
						DateTime expiration= new DateTime(session.a);
						now= DateTime.Now;
						comparison = expiration.CompareTo(now);
					}
					// Only an expiration still in the future (comparison 1) reuses the existing
					// cookies.
					skip= comparison >= 1;
					if (!skip) {
						skip= session.r.Equals(connectionId);
						if (!skip) {
							// The old cookies are applied before logging in again so the login
							// call runs on the expired session.
							this.SetCookies(context, input, session.r);
						}
						session.r= this.Login(context, input, sessionTimeout);
						skip= !Pcg.IY(session.r);
						if (!skip) {
							session.r= connectionId;
							throw new PcK("Unable to obtain a valid session from NetSuite.");
						}
						// Example: a session timeout of 10 sets the expiration 10 minutes,
						// 6,000,000,000 ticks, after now.
						session.a= this.GetExpiration(sessionTimeout);
					}
					result= session.r;
				}
				catch (PnT err) {
					string lockObject= null;
					bool lockTaken= false;
					try {
						System.Threading.Monitor.Enter(lockObject= syncRoot, ref lockTaken);
						// On failure the entry is released under the lock so other callers are not
						// left polling for it.
						session.N= false;
					}
					finally {
						skip= !lockTaken;
						if (!skip) {
							Monitor.Exit(lockObject);
						}
					}
					throw err;
				}
				finally {
					// An entry still carrying the connection hash never got a session and is
					// dropped from the pool, whether login succeeded or not.
					lock (syncRoot) {
						skip= !session.r.Equals(connectionId);
						if (!skip) {
							sessions.Remove(session);
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>Returns the active <c>SessionInfo</c> object that is configured to connect to the specified user and account. If all existing connections are in use or if no connection exists, a new one is generated.</summary>
		/// <param name="context"> - The connection object.</param>
		/// <param name="connectionId"> - A unique identifier for this connection. This is generally only used when a connection is not configured to use sessions.</param>
		/// <param name="timeout"> - If a connection is not currently available, this is the number of seconds to wait for one before timing out. A value of -1 is used to wait indefinitely.</param>
		/// <returns>An active connection to NetSuite using the requested account and user.</returns>
		private static SessionInfo AcquireSession(PnY context, string connectionId, int timeout) {
			string lockObject= null;
			long expirationTime= -1;
			if (timeout > 0) {
				// Example: a timeout of 30 gives a deadline 30,000 ms past the current time from
				// PeY.Y(); zero or negative timeouts wait without limit.
				expirationTime= PeY.Y() + timeout * 1000;
			}
			SessionInfo session= null;
			while (true) {
				if (expirationTime > -1 && expirationTime < PeY.Y()) {
					throw new PcK("The connection has timed out attempting to find a valid connection to NetSuite.");
				}
				
				//wait for a connection in the pool to become available

				bool lockTaken= false;
				try {
					System.Threading.Monitor.Enter(lockObject= syncRoot, ref lockTaken);
					session= FindSession(context, connectionId);
					// An entry already tied to this connection is taken even when busy, so the
					// same connection can reacquire its own entry.
					if (!session.N || session.r.Equals(connectionId)) {
						session.N= true;
						break;
					}
				}
				finally {
					bool skip= !lockTaken;
					if (!skip) {
						Monitor.Exit(lockObject);
					}
				}
				
				try {
					// The lock is released before sleeping so other threads can release entries in
					// the meantime.
					System.Threading.Thread.Sleep(500);
				}
				catch (Exception) {
				}
			}
			return session;
		}
		
		/// <summary>Returns the next non-busy <c>SessionInfo</c> object, or a new one if all existing connections are busy.</summary>
		/// <param name="context">The connection object.</param>
		/// <param name="connectionId">A unique identifier for this connection. This is generally only used when a connection is not configured to use sessions.</param>
		/// <returns>The session entry to use.</returns>
		private static SessionInfo FindSession(PnY context, string connectionId) {
			POH languageService = (POH)context.Gx("language.service");
			PbT connection= languageService.Gb("_connection");
			string user= connection.Gz("user");
			string accountId= connection.Gz("accountid");

			int maxSessions = 0;
			bool skip= Pcg.IY(connection.Gz("MaximumConcurrentSessions"));
			if (!skip) {
				// A missing or unparsable limit leaves maxSessions at 0, so any busy matching
				// entry ends the scan and is returned, busy.
				maxSessions = Pcg.j(connection.Gz("MaximumConcurrentSessions"), 0);
			}

			int count = 0;
			SessionInfo session = null;
			int index = 0;

			while (index < sessions.T()) {
				skip= !sessions.C(index).s.Equals(accountId) || !sessions.C(index).F.Equals(user.ToLower());
				if (!skip) {
					session = sessions.C(index);
					skip= !session.N;
					if (!skip) {
						count++;
						// Busy entries are counted; once the count reaches the limit the last busy
						// entry is returned and the caller waits for it instead of adding one.
						skip= count < maxSessions;
						if (!skip) {
							break;
						}
						session = null;
					}
					else {
						break;
					}
				}
				index++;
			}
			
			skip= !(session==null);
			if (!skip) {
				//create another session entry
				session = new SessionInfo(connectionId, user, accountId, -1, true);
				sessions.Add(session);
			}
			return session;
		}

		/// <summary>Invokes the login service with the saved credentials.</summary>
		/// <param name="context"> - The connection object.</param>
		/// <param name="input"> - The service caller to utilize when calling the login service.</param>
		/// <param name="sessionTimeout"> - The session timeout in minutes.</param>
		/// <returns>The cookies of an active NetSuite session.</returns>
		private string Login(PnY context, PbT input, int sessionTimeout){
			string result = "";
			PbT[] responses = ((dno150U.PnK)(context)).iG(new dno150U.Pre(), input);
			bool skip= responses.Length <= 0;
			if (!skip) {
				PbT response= responses[0];
				skip= !Pcg.IY(response.Gz("errorcode"));
				if (!skip) {
					skip= Pcg.IY(response.Gz("cookies"));
					if (!skip) {
						result= response.Gz("cookies");
					}
				}
				else {
					// On an error response the returned cookies are matched against pooled
					// sessions; an idle match is claimed and reused.
					string cookies= response.Gz("cookies");
					bool found= false;
					int index= 0;
					lock (syncRoot) {
						while (index < sessions.T()) {
							SessionInfo session= sessions.C(index);
							skip= !cookies.Equals(session.r);
							if (!skip) {
								found= true;
								skip= session.N;
								if (!skip) {
									session.N= true;
									result= session.r;
								}
								break;
							}
							index++;
						}
					}
					
					// A match that is busy yields an empty result and no retry; only unknown
					// cookies trigger the delayed retry.
					skip= found;
					if (!skip) {
						//wait 5 seconds and retry
						try {
							System.Threading.Thread.Sleep(5000);
						}
						catch (Exception) {
						}
						
						this.SetCookies(context, input, cookies);
						// The cookies are cleared from the input after being applied, so the
						// retried login request itself carries none.
						input.aD("cookies");
						responses= ((dno150U.PnK)(context)).iG(new dno150U.Pre(), input);
						// The retry counts only when it returns cookies and no error code.
						skip= responses.Length <= 0 || Pcg.IY(responses[0].Gz("cookies")) || !Pcg.IY(responses[0].Gz("errorcode"));
						if (!skip) {
							result= responses[0].Gz("cookies");
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>Invokes the set cookies service.</summary>
		private void SetCookies(PnY context, PbT input, string sessionId){
			input.@is("cookies", sessionId);
			((dno150U.PnK)(context)).iG(new dno150U.PrH(), input);
		}
				
		/// <summary>Calculates the expiration time based upon a number of minutes from the current time.</summary>
		/// <param name="minutes">- The number of minutes from now to expire the session.</param>
		/// <returns>The expiration time in ticks.</returns>
		private long GetExpiration(int minutes){
			System.Int64 expiration= 0;
			bool skip= minutes <= 0;
			if (!skip) {
				// 600,000,000 ticks is one minute, since a tick is 100 ns.
				expiration= System.DateTime.Now.Ticks + 600000000L * minutes;
			}
			else {
				// A zero or negative lifetime expires the session at once, so the next call logs
				// in again.
				expiration= System.DateTime.Now.Ticks;
			}
			return expiration;
		}
		#region == constructor ==

		/// <summary>Generic constructor.</summary>
		public Pvb() {
		}
		#endregion
	}
}
