/*
 * Fills empty OAuth fields on a connection from the connection registered under "_connection" in
 * the language service. connectionobject is always taken from the parent. Six named fields (access
 * token, refresh token, token secret, client id, client secret, callback URL) are copied only
 * where the child's value is empty and the parent's is not. jnO.HQ then runs with both
 * connections. If no parent is found, nothing changes.
 */
namespace djo160V
{
	internal class jFg {
		public static void P(jij input, jwi connection) {
			// Try to find a connection and set the properties.
			jdF languageService = (jdF) input.nW("language.service");
			jwi parentConnection = languageService.nn("_connection");
			bool noParent = parentConnection == null;
			if (!noParent) {
				// connectionobject is copied without any emptiness check, so it replaces whatever
				// value the child already had.
				connection.CQ("connectionobject", parentConnection.Yh("connectionobject"));
				{
					// A field is copied only when the child's value is empty and the parent's is
					// not. For example, an empty child OAuthClientId with a parent value of "abc"
					// becomes "abc", while a child value of "xyz" is kept.
					bool skipAccessToken = !jnO.Oa(connection.Yh("OAuthAccessToken")) || jnO.Oa(parentConnection.Yh("OAuthAccessToken"));
					if (!skipAccessToken)
						connection.CQ("OAuthAccessToken", parentConnection.Yh("OAuthAccessToken"));
				}
				{
					bool skipRefreshToken = !jnO.Oa(connection.Yh("OAuthRefreshToken")) || jnO.Oa(parentConnection.Yh("OAuthRefreshToken"));
					if (!skipRefreshToken)
						connection.CQ("OAuthRefreshToken", parentConnection.Yh("OAuthRefreshToken"));
				}
				{
					bool skipTokenSecret = !jnO.Oa(connection.Yh("OAuthAccessTokenSecret")) || jnO.Oa(parentConnection.Yh("OAuthAccessTokenSecret"));
					if (!skipTokenSecret)
						connection.CQ("OAuthAccessTokenSecret", parentConnection.Yh("OAuthAccessTokenSecret"));
				}
				{
					bool skipClientId = !jnO.Oa(connection.Yh("OAuthClientId")) || jnO.Oa(parentConnection.Yh("OAuthClientId"));
					if (!skipClientId)
						connection.CQ("OAuthClientId", parentConnection.Yh("OAuthClientId"));
				}
				{
					bool skipClientSecret = !jnO.Oa(connection.Yh("OAuthClientSecret")) || jnO.Oa(parentConnection.Yh("OAuthClientSecret"));
					if (!skipClientSecret)
						connection.CQ("OAuthClientSecret", parentConnection.Yh("OAuthClientSecret"));
				}
				{
					bool skipCallbackUrl = !jnO.Oa(connection.Yh("CallbackUrl")) || jnO.Oa(parentConnection.Yh("CallbackUrl"));
					if (!skipCallbackUrl)
						connection.CQ("CallbackUrl", parentConnection.Yh("CallbackUrl"));
				}
				// This runs after the six specific fields have been settled.
				jnO.HQ(connection, parentConnection);
			}
		}
	}
}
