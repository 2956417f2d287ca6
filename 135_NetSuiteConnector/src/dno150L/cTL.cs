/*
 * Pools NetSuite login sessions in one static list shared by every instance, matched by user and
 * account id, with every access to the list made while holding syncRoot. Q takes a session for the
 * current connection. AcquireSession polls FindSession until it gets an idle entry or a new entry
 * carrying placeholderId, and Q then logs in again when that entry has expired and hands back its
 * cookies. s marks a session idle again after use, N looks an entry up by id, and o logs out the
 * first idle entry for the user. Login and Logout send their requests through the connection.
 */
using System;
using System.Threading;

namespace dno150L
{
	internal class cTL
	{
		/// <summary>
		/// Static, so entries outlive a single call and later requests for the same user and
		/// account can reuse them.
		/// </summary>
		private static ckv<PooledSession> sessions = new ckv<PooledSession>();
		/// <summary>
		/// The one lock object that all cTL instances contend on.
		/// </summary>
		private static string syncRoot = "";

		/// <summary>
		/// Minutes a new login stays valid when sessiontimeout is absent or cwv.ct returns true for
		/// it.
		/// </summary>
		private static int defaultSessionTimeout = 10;

		/// <summary>
		/// Handles at most one entry: the first idle session whose user and account match. It is
		/// logged out if it has an id, and then K is called on the pool at its index; busy sessions
		/// are skipped.
		/// </summary>
		public void o(cQc connection, cPv parameters) 
		{
			cAu languageService = (cAu)connection.qj("language.service");
			cPv connectionProps = languageService.qu("_connection");
			string user = ""; 

			string accountId;

			// Lowercased to match how PooledSession stores the user; an empty attribute leaves
			// user as "".
			if (!cwv.cb(connectionProps.GetAttr("user")))
			{
				user = connectionProps.GetAttr("user").ToLower();
			}

			accountId = connectionProps.GetAttr("accountid");
			bool lockTaken = false;

            try
            {
                Monitor.Enter(syncRoot, ref lockTaken);

                PooledSession session = null;

                for (int i = 0; i < sessions.qr(); i++)
                {
                    session = sessions.a(i);
                    if (!session.q.Equals(user) || !session.I.Equals(accountId) || session.d)
                    {
                        continue;
                    }

                    // Logout is skipped when cwv.cb flags the id, but K below still runs for the
                    // entry.
                    if (!cwv.cb(session.A))
                    {
                        Logout(connection, parameters, session.A);
                    }

                    sessions.K(i);
                    break;
                }
                
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(syncRoot);
                }
            }
		}

		/// <summary>
		/// Calls R on the pool at the index of the entry whose id equals sessionId; nothing happens
		/// when cwv.cb flags the id or no entry matches.
		/// </summary>
		public void N(string sessionId) 
		{

			bool lockTaken = false;
			
            if (!cwv.cb(sessionId))
			{
				try
				{
                    Monitor.Enter(syncRoot, ref lockTaken);

                    for (int i = 0; i < sessions.qr(); i++)
                    {
                        if (!sessions.a(i).A.Equals(sessionId))
                        {
                            continue;
                        }

                        sessions.R(i);
                        break;
                    }

                }
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}

		/// <summary>
		/// Clears the in-use flag of the entry with this id so AcquireSession can hand it to
		/// another caller; the entry and its login stay in the pool.
		/// </summary>
		public void s(string sessionId) 
		{

			bool lockTaken = false;
			
            if (!cwv.cb(sessionId))
			{
                try
				{
					Monitor.Enter(syncRoot, ref lockTaken);

					for (int i = 0; i < sessions.qr(); i++)
					{
						if (!sessions.a(i).A.Equals(sessionId))
						{
							continue;
						}

						sessions.a(i).d = false;
						break;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
			}
		}

		/// <summary>
		/// Returns the cookies to attach to a call, or "" unless usesessions is set and read as
		/// true. The session stays marked in use, so other callers cannot take it until s is called
		/// with the returned value.
		/// </summary>
		public string Q(cQc connection, cPv parameters) 
		{
			cAu languageService = (cAu)connection.qj("language.service");
			cPv connectionProps = languageService.qu("_connection");
			string cookies = "";
			// Serves as the session id until a real login succeeds; entries still holding it are
			// removed in the finally block below.
			string placeholderId = "" + connectionProps.GetHashCode();

			if (!cwv.cb(connectionProps.GetAttr("usesessions")) && cwv.T(connectionProps.GetAttr("usesessions"), false))
			{
				// -1 leaves AcquireSession without a deadline; only a positive value limits the
				// wait.
				int timeout = -1;
				if (!cwv.cb(connectionProps.GetAttr("timeout")))
				{
					timeout = cwv.cA(connectionProps.GetAttr("timeout"));
				}

				PooledSession session = AcquireSession(connection, placeholderId, timeout);
				try
				{
					int sessionTimeout = defaultSessionTimeout;
					//SessionTimeout ConnectionProperty
					if (!cwv.cb(connectionProps.GetAttr("sessiontimeout")))
					{
                        if (!cwv.ct(connectionProps.GetAttr("sessiontimeout")))
						{
							sessionTimeout = cwv.cA(connectionProps.GetAttr("sessiontimeout"));
						}
					}

					// A new entry has r = -1, so comparison stays -1 and it always takes the login
					// path.
					int comparison = -1;
					if (session.r > -1)
					{
						DateTime expires = new DateTime(session.r);
						DateTime now = DateTime.Now;
						comparison = expires.CompareTo(now);
					}

					// Below 1 means the expiry is not later than now: equal ticks give 0 and an
					// earlier expiry gives -1, and both force a new login.
					if (comparison < 1)
					{
                        // placeholderId never reached NetSuite, so only a real earlier login is
                        // logged out.
                        if (!session.A.Equals(placeholderId))
						{
							Logout(connection, parameters, session.A);
						}

						session.A = Login(connection, parameters, sessionTimeout);
						// Resetting the id to placeholderId before throwing lets the finally block
						// take this entry out of the pool.
						if (cwv.cb(session.A))
						{
							session.A = placeholderId;
							throw new cwc("Unable to obtain a valid session from NetSuite.");
						}

						session.r = GetExpiry(sessionTimeout);
					}

					cookies = session.A;
				}
				catch (cQv)
				{
					// Frees the entry when a cQv escapes, so other callers are not left waiting on
					// a session marked busy; the exception is then rethrown.
					bool lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot, ref lockTaken);

						session.d = false;
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot);
						}
					}

					throw;
				}
				finally
				{
					// Runs after success and failure alike; an entry still holding placeholderId
					// has no login behind it and is removed.
					lock (syncRoot)
					{
						if (session.A.Equals(placeholderId))
						{
							sessions.Remove((object)session);
						}
					}
				}
			}

			string result = cookies;
			return result;
		}

		/// <summary>
		/// Loops until it claims an entry, sleeping 500 ms between attempts. A busy entry from
		/// FindSession means the concurrency limit is reached, so the loop waits; an idle entry or
		/// a fresh one is marked in use and returned. A positive timeout bounds the wait and then
		/// throws cwc.
		/// </summary>
		private static PooledSession AcquireSession(cQc connection, string placeholderId, int timeout) 
		{
			long deadline = -1L;
			if (timeout > 0)
			{
				deadline = ckc.W() + timeout * 1000;
			}

			PooledSession session = null;
			while (true)
			{
				if (deadline > -1 && !(deadline >= ckc.W()))
				{
					throw new cwc("The connection has timed out attempting to find a valid connection to NetSuite.");
				}

				bool lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot, ref lockTaken);

					session = FindSession(connection, placeholderId);
					// A fresh entry is created already flagged in use, so it is accepted by its id
					// rather than by the flag.
					if (!session.d || session.A.Equals(placeholderId))
					{
						session.d = true;
						break;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}

				try
				{
					Thread.Sleep(500);
				}
				catch (Exception)
				{
					// No matter
				}
			}

			PooledSession result = session;
			return result;
		}

		/// <summary>
		/// Busy matches are skipped until their count reaches MaximumConcurrentSessions, and the
		/// match that reaches it is returned still busy. With a limit of 3: three busy entries
		/// return the third and the caller waits; busy, busy, idle returns the idle one; two busy
		/// and no more leave session null, so a new entry is added. A limit of 0 or 1, or an absent
		/// property, returns the first match.
		/// </summary>
		private static PooledSession FindSession(cQc connection, string placeholderId) 
		{
			cAu languageService = (cAu)connection.qj("language.service");
			cPv connectionProps = languageService.qu("_connection");
			string user = connectionProps.GetAttr("user");
			string accountId = connectionProps.GetAttr("accountid");
			int maxSessions = 0;
			if (!cwv.cb(connectionProps.GetAttr("MaximumConcurrentSessions")))
			{
				maxSessions = cwv.Q(connectionProps.GetAttr("MaximumConcurrentSessions"), 0);
			}

			int busyCount = 0;
			PooledSession session = null;

			for (int i = 0; i < sessions.qr(); i++)
			{
				// User is compared lowercased because PooledSession stores it lowercased.
				if (!sessions.a(i).I.Equals(accountId) || !sessions.a(i).q.Equals(user.ToLower()))
				{
					continue;
				}
        
				session = sessions.a(i);
				if (session.d)
				{
					busyCount++;
					if (busyCount < maxSessions)
					{
						session = null;
						continue;
					}
				}

				break;
			}

			if (session == null)
			{
				session = new PooledSession(placeholderId, user, accountId, -1, true);
				// Added in use with expiry -1, so the caller owns it and Q logs it in.
				sessions.Add(session);
			}

			PooledSession result = session;
			return result;
		}

		/// <summary>
		/// Returns the new cookies, or "" on failure. When the response has an error code, its
		/// cookies are looked up in the pool: an idle match is claimed and reused, and a busy match
		/// yields "". Unknown cookies are logged out after a 5 s pause, and the login is tried once
		/// more.
		/// </summary>
		private string Login(cQc connection, cPv parameters, int sessionTimeout) 
		{
			string result = "";
			cPv[] responses = ((cQA)(object)connection).tq(new cud(), parameters);
			if (responses.Length > 0)
			{
				cPv response = responses[0];
				// No errorcode means the login succeeded.
				if (cwv.cb(response.GetAttr("errorcode")))
				{
					if (!cwv.cb(response.GetAttr("cookies")))
					{
						result = response.GetAttr("cookies");
					}
				}
				else
				{
					string existingCookies = response.GetAttr("cookies");
					bool found = false;
					lock (syncRoot)
					{
						for (int i = 0; i < sessions.qr(); i++)
						{
							if (!existingCookies.Equals(sessions.a(i).A))
							{
								continue;
							}

							found = true;
							// A busy match leaves result "", which Q treats as a failed login.
							if (!sessions.a(i).d)
							{
								sessions.a(i).d = true;
								result = sessions.a(i).A;
							}

							break;
						}
					}

					if (!found)
					{
						try
						{
							Thread.Sleep(5000);
						}
						catch (Exception)
						{
							// No matter
						}

						Logout(connection, parameters, existingCookies);
						// Logout leaves the old cookies set on parameters, so they are cleared
						// before the retry.
						parameters.ClearAttrs("cookies");
						responses = ((cQA)(object)connection).tq(new cud(), parameters);
						// The retry counts only with cookies and no error code; otherwise "" is
						// returned.
						if (responses.Length > 0 && !cwv.cb(responses[0].GetAttr("cookies")) && cwv.cb(responses[0].GetAttr("errorcode")))
						{
							result = responses[0].GetAttr("cookies");
						}
					}
				}
			}

			return result;
		}

		private void Logout(cQc connection, cPv parameters, string cookies) 
		{
			parameters.SetAttr("cookies", cookies);
			((cQA)(object)connection).tq(new cuT(), parameters);
		}

		/// <summary>
		/// One minute is 600,000,000 ticks (60 s × 10,000,000), so the default 10 gives now +
		/// 6,000,000,000. Zero or negative minutes give now, which Q treats as expired on the next
		/// call.
		/// </summary>
		private long GetExpiry(int minutes) 
		{
			long ticks = 0L;
			if (minutes > 0)
			{
				ticks = DateTime.Now.Ticks + 600000000L * minutes;
			}
			else
			{
				ticks = DateTime.Now.Ticks;
			}

			long result = ticks;
			return result;
		}
    }
}
