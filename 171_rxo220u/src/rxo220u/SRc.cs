/*
 * Handles an OAuth authorization request. HQ stores the request context and finds the connection
 * type, either from the ConnectionType name or, when that gives NOT_SET, by detecting it from the
 * data source. Authorize first applies type-specific settings and then chooses a step from the
 * "operation" value: building an authorization URL, refreshing a token or getting a token. Types
 * without their own branch go to the generic SlY or Sdk handler through request.ae. yJ uses the
 * stored context, so HQ must run before it.
 */
using System;
using evdefen.core;
using evdefen.odbc;
using evdefen.odbc.util.common;

namespace rxo220u
{
	using mfD;
	using fBw;
	internal class SRc : fV, uh
	{
		/// <summary>
		/// this.context is assigned only in HQ, so calling this first dereferences a null field.
		/// </summary>
		public void yJ(cOA settings)
		{
			SdR.d(settings);
			this.context.FL();
		}

		public string yg()
		{
			// The result is always the empty string.
			string result = "";
			return result;
		}
        private cef context = null;
		public void HQ(cef request)
		{
			this.context = request;
			Xl connection = (Xl)this.context.kX("connection");
			// The nested Qf calls give the candidates in this order: connection DataSource, then
			// connection URI, then the request's URI value.
			string dataSource = pO.Qf(connection.DJ("DataSource"), pO.Qf(connection.DJ("URI"), request.kc("URI")));
			string connectionTypeName = pO.Qf(request.kc("ConnectionType"), connection.DJ("ConnectionType"));
			Sec connectionType = SeM.j(connectionTypeName);
			SeM.l(connectionType, dataSource);
			if (connectionType == Sec.NOT_SET) {
				connectionType = SeM.d(dataSource, connection);
			}

			SRc.Authorize(connectionType, connection, request, this);
		}

		/// <summary>
		/// The first chain prepares settings for the type. The second chain acts on the operation,
		/// and "GetOAuthAuthorizationURL" selects the URL-building step for every type except
		/// Egnyte.
		/// </summary>
		private static void Authorize(Sec type, Xl connection, cef request, uh handler)
		{
			cOA settings = request.JZ();
			IV.f(settings, connection);
			pO.KK(request.JQ(), settings, false);
			if (type == Sec.OneDrive) {
				SRS.Y(request, settings);
			} else if (type == Sec.GoogleDrive) {
				SRS.z(request, settings);
			} else if (type == Sec.GoogleCloudStorage) {
				SRS.GW(request, settings);
			} else if (type == Sec.Box) {
				SRS.GG(request, settings);
			} else if (type == Sec.SharepointOnlineREST) {
				SRS.Gc(settings, request);
			} else if (type == Sec.Office365) {
				SRS.Gt(request, settings);
			} else if (type == Sec.AzureDataLakeStore) {
				SRS.GF(request, settings);
			} else if (type == Sec.AzureDataLakeStorageGen2) {
				SRS.GL(settings, connection);
			} else if (type == Sec.Dropbox) {
				SRS.Gs(settings, connection);
			} else if (type == Sec.Egnyte) {
				SRS.nX(request, settings, connection);
			} else {
				if (!pO.YF(connection.DJ("SSOProperties"))) {
					Sdp.NM(connection, settings);
					SdJ ssoType = Sdp.Jt(connection);
					// SharePointOnline with a non-Native SSO type is reset to NOT_SET, so it falls
					// through to the generic handlers at the end.
					if (type == Sec.SharePointOnline && ssoType != SdJ.Native) {
						type = Sec.NOT_SET;
					}
				}
			}

			string operation = request.kc("operation");
			bool getAuthorizationUrl = pO.QN(operation, "GetOAuthAuthorizationURL");
			if (type == Sec.OneDrive) {
				if (getAuthorizationUrl) {
					SRS.p(request, settings);
				} else if (!pO.YF(settings.MH("grant_type")) && settings.MH("grant_type").Equals("REFRESH")) {
					settings.NI("refresh_token", settings.MH("oauthrefreshtoken"));
					SRS.E(request, settings);
				} else {
					SRS.q(request, settings);
				}
			} else if (type == Sec.GoogleCloudStorage || type == Sec.GoogleDrive) {
				// Defaults are filled in before either Google step, so both the URL and token
				// paths see the same authmode, scope and access_type.
				SRc.ApplyOAuthDefaults(settings);
				SRc.SetGoogleDefaults(settings);
				if (getAuthorizationUrl) {
					SRS.n(request, settings, handler);
				} else {
					SRS.m(request, settings, handler);
				}
			} else if (type == Sec.Box) {
				if (getAuthorizationUrl) {
					SRS.w(request, settings, handler);
				} else if (pO.QN(operation, "RefreshOAuthAccessToken")) {
					SRS.j(request, settings, handler);
				} else {
					SRS.K(request, settings, handler);
				}
			} else if (type == Sec.SharepointOnlineREST) {
				if (getAuthorizationUrl) {
					SRS.S(request, settings, handler);
				} else {
					SRS.f(request, settings, handler);
				}
			} else if (type == Sec.Office365) {
				if (getAuthorizationUrl) {
					SRS.E(request, settings, handler);
				} else {
					SRS.l(request, settings, handler);
				}
			} else if (type == Sec.AzureDataLakeStore || type == Sec.AzureDataLakeStorageGen2) {
				if (getAuthorizationUrl) {
					SRS.d(request, settings, handler);
				} else {
					SRS.A(request, settings, handler);
				}
			} else if (type == Sec.SharePointOnline) {
				if (getAuthorizationUrl) {
					SRS.ny(request, settings, handler);
				} else {
					SRS.nn(request, settings, handler);
				}
			} else if (type == Sec.Dropbox) {
				if (getAuthorizationUrl) {
					SRS.nH(request, settings, handler);
				} else {
					SRS.nu(request, settings, handler);
				}
			} else if (type == Sec.Egnyte) {
				// For Egnyte only "GetOAuthAccessToken" does anything. Any other operation leaves
				// the request untouched.
				if (pO.QN(operation, "GetOAuthAccessToken")) {
					SRS.nm(request, settings, handler);
				}
			} else if (getAuthorizationUrl) {
				request.ae(new SlY(), settings);
			} else {
				// The generic token handler reads "GrantType", so an exact "REFRESH" grant_type is
				// copied under that name.
				if (!pO.YF(settings.MH("grant_type")) && settings.MH("grant_type").Equals("REFRESH")) {
					settings.NI("GrantType", "REFRESH");
				}

				request.ae(new Sdk(), settings);
			}
		}

		/// <summary>
		/// Each value is set only when it is missing, so values supplied by the caller always take
		/// precedence.
		/// </summary>
		private static void SetGoogleDefaults(cOA settings)
		{
			if (pO.YF(settings.MH("authmode"))) {
				settings.NI("authmode", "WEB");
			}

			if (pO.YF(settings.MH("scope"))) {
				settings.NI("scope", "https://www.googleapis.com/auth/drive https://www.googleapis.com/auth/devstorage.full_control");
			}

			if (pO.YF(settings.MH("access_type"))) {
				settings.NI("access_type", "OFFLINE");
			}
		}

		private static void ApplyOAuthDefaults(cOA settings)
		{
			SdR.h(settings);
		}
	}
}
