/*
 * Copies OAuth-related connection properties onto an authorization request under the parameter
 * names it expects, and copies the token fields of the response back into the matching properties.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class OAuthAuthenticator : UTZ
	{
		
		protected internal override void AddAuthParams(UER request)
		{
			// Every property is copied only when non-empty; AuthMode, ApprovalPrompt, ResponseType
			// and AccessType are upper-cased, while Scope, the callback URL, the refresh token and
			// the verifier are passed as they are.
			var isEmpty = ValidationHelper.dn(request.EG("AuthMode"));
			
			if (!isEmpty)
			{
				request.nh("authmode", request.EG("AuthMode").ToUpper());
			}
			
			isEmpty = ValidationHelper.dn(request.EG("Scope"));
			
			if (!isEmpty)
			{
				request.nh("scope", request.EG("Scope"));
			}
			
			isEmpty = ValidationHelper.dn(request.EG("CallbackURL"));
			
			if (!isEmpty)
			{
				request.nh("redirect_uri", request.EG("CallbackURL"));
			}
			
			isEmpty = ValidationHelper.dn(request.EG("ApprovalPrompt"));
			
			if (!isEmpty)
			{
				request.nh("approval_prompt", request.EG("ApprovalPrompt").ToUpper());
			}
			
			isEmpty = ValidationHelper.dn(request.EG("ResponseType"));
			
			if (!isEmpty)
			{
				request.nh("response_type", request.EG("ResponseType").ToUpper());
			}
			
			isEmpty = ValidationHelper.dn(request.EG("AccessType"));
			
			if (!isEmpty)
			{
				request.nh("access_type", request.EG("AccessType").ToUpper());
			}
			
			// This runs after the AccessType copy so that an authmode of APP always ends with
			// access_type OFFLINE, replacing any value set above.
			isEmpty = ValidationHelper.dn(request.EG("authmode"));
			
			if (!isEmpty)
			{
				var authMode = request.EG("authmode");
				isEmpty = !StringSplitter.B(authMode, "APP");
				
				if (!isEmpty)
				{
					request.nh("access_type", "OFFLINE");
				}
			}
			
			isEmpty = ValidationHelper.dn(request.EG("OAuthRefreshToken"));
			
			if (!isEmpty)
			{
				request.nh("refreshToken", request.EG("OAuthRefreshToken"));
			}
			
			isEmpty = ValidationHelper.dn(request.EG("Verifier"));
			
			if (!isEmpty)
			{
				request.nh("code", request.EG("Verifier"));
			}
		}
		
		protected internal override void ReadAuthResponse(UER response)
		{
			// Each non-empty response value is stored under its property name, and the same field
			// with the ggl: prefix is then passed to Ey.
			var isEmpty = ValidationHelper.dn(response.EG("authtoken"));
			
			if (!isEmpty)
			{
				response.nh("OAuthAccessToken", response.EG("authtoken"));
				response.Ey("ggl:authtoken");
			}
			
			isEmpty = ValidationHelper.dn(response.EG("refresh_token"));
			
			if (!isEmpty)
			{
				response.nh("OAuthRefreshToken", response.EG("refresh_token"));
				response.Ey("ggl:refresh_token");
			}
			
			isEmpty = ValidationHelper.dn(response.EG("expires_in"));
			
			if (!isEmpty)
			{
				response.nh("ExpiresIn", response.EG("expires_in"));
				response.Ey("ggl:expires_in");
			}
			
			isEmpty = ValidationHelper.dn(response.EG("url"));
			
			if (!isEmpty)
			{
				response.nh("URL", response.EG("url"));
				response.Ey("ggl:url");
			}
		}
	}
}
