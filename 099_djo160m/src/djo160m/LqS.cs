/*
 * Merges settings from a shared connection into an operation's attributes before the operation
 * runs. P finds _connection through the language.service LeP held by internalop. When one exists,
 * P copies connectionobject, fills six OAuth attributes from it, and then calls LFO.Ic with both
 * objects.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.ODBCm;

namespace djo160m {
	internal class LqS {
		public static void P(LaM internalop, LHw op) {
			LeP service = (LeP)internalop.Eu("language.service");
			LHw _connection = service.EE("_connection");
			
			// When no _connection is found, op is left as the caller built it.
			if (_connection!=null) 
			{
				// connectionobject is copied unconditionally, replacing whatever op held.
				op.SetAttr("connectionobject", _connection.GetAttr("connectionobject"));

				// Each of the six OAuth attributes is copied only when LFO.yR holds for op's value
				// and does not hold for the connection's value.
				if (LFO.yR(op.GetAttr("OAuthAccessToken")) && !LFO.yR(_connection.GetAttr("OAuthAccessToken"))) 
				{
					op.SetAttr("OAuthAccessToken", _connection.GetAttr("OAuthAccessToken"));
				}
				if (LFO.yR(op.GetAttr("OAuthRefreshToken")) && !LFO.yR(_connection.GetAttr("OAuthRefreshToken"))) 
				{
					op.SetAttr("OAuthRefreshToken", _connection.GetAttr("OAuthRefreshToken"));
				}
				if (LFO.yR(op.GetAttr("OAuthAccessTokenSecret")) && !LFO.yR(_connection.GetAttr("OAuthAccessTokenSecret"))) 
				{
					op.SetAttr("OAuthAccessTokenSecret", _connection.GetAttr("OAuthAccessTokenSecret"));
				}
				if (LFO.yR(op.GetAttr("OAuthClientId")) && !LFO.yR(_connection.GetAttr("OAuthClientId"))) 
				{
					op.SetAttr("OAuthClientId", _connection.GetAttr("OAuthClientId"));
				}
				if (LFO.yR(op.GetAttr("OAuthClientSecret")) && !LFO.yR(_connection.GetAttr("OAuthClientSecret"))) 
				{
					op.SetAttr("OAuthClientSecret", _connection.GetAttr("OAuthClientSecret"));
				}
				if (LFO.yR(op.GetAttr("CallbackUrl")) && !LFO.yR(_connection.GetAttr("CallbackUrl"))) 
				{
					op.SetAttr("CallbackUrl", _connection.GetAttr("CallbackUrl"));
				}

				// Ic runs after the copies, so it receives op with the connection values already
				// applied.
				LFO.Ic(op, _connection);
			}
		}
	}
}
