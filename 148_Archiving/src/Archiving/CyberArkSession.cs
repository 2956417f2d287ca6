/*
 * Holds the CyberArk ".ASPXAUTH" token and its expiry time, and can log out. SendRequest calls
 * StoreSession whenever a response carries the cookie. CyberArkAuthenticator calls IsSessionValid
 * to decide whether to log in again, and reads GetSessionToken for the SAML fetch.
 */
using System;

namespace Archiving
{
	internal class CyberArkSession : CachedStatement
	{
		private readonly EvdeFenConnection connection;

		private readonly string baseUrl;

		private string token;

		private long expiresAt;

		public CyberArkSession(EvdeFenConnection a, string text)
		{
			this.connection = a;
			this.baseUrl = text;
		}

		public void StoreSession(string text, string text2)
		{
			this.token = text;
			DateTimeValue expires;
			// Without an expiry text, the base time is DateTimeValue.w() after K(1). Otherwise the
			// text is parsed with the cookie date pattern.
			if (StringUtil.lS(text2))
			{
				expires = DateTimeValue.w();
				expires.K(1);
			}
			else
			{
				expires = DateTimeValue.e(text2, "EEE, dd-MMM-yyyy HH:mm:ss z");
			}
			// 60 is subtracted from wd(), so the token counts as expired that much before the
			// stored expiry.
			int safetyMargin = 60;
			this.expiresAt = expires.wd() - safetyMargin;
		}

		/// <summary>
		/// Returns false only while a token exists and the current wd() has not passed expiresAt.
		/// Otherwise it clears the token, sets expiresAt to -1 and returns true.
		/// </summary>
		public bool IsSessionValid()
		{
			if (this.token != null && DateTimeValue.w().wd() <= this.expiresAt)
			{
				return false;
			}
			this.token = null;
			this.expiresAt = -1L;
			return true;
		}

		public string GetSessionToken()
		{
			return this.token;
		}

		/// <summary>
		/// Any error during logout is logged and swallowed.
		/// </summary>
		public void Logout()
		{
			try
			{
				ResponseSettings request = CyberArkAuthenticator.CreateAuthRequest(this.connection);
				request.aY(this.baseUrl + "/Security/Logout");
				request.w("Bearer " + this.token);
				CyberArkAuthenticator.SendRequest(this.connection, request, "POST", null, this);
			}
			catch (Exception ex)
			{
				this.connection.GetTracer().dh(1, LogEntry.AuthGeneral, ex);
			}
		}
	}
}
