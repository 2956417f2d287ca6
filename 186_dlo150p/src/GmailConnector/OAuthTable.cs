/*
 * Adapts the stored-procedure table for the OAuth operations by filling its two hooks.
 * MapRequestAttributes copies user-facing inputs to the lower-case names the auth handlers read,
 * upper-casing the mode-like values. MapResponseAttributes copies handler outputs to user-facing
 * columns (OAuthAccessToken, OAuthRefreshToken, ExpiresIn, URL) and clears the matching
 * ggl:-prefixed attribute. Dispatch, connection setup and the Connection.tf call stay in
 * StoredProceduresTable.
 */
using System;
using System.Web;

namespace GmailConnector
{
    internal class OAuthTable : StoredProceduresTable
    {
        /// <summary>
        /// StoredProceduresTable.Execute runs this after ConnectionSetup.m and just before GC, so
        /// these names are the final inputs the handler sees. For example, CallbackURL becomes
        /// redirect_uri, Verifier becomes code and OAuthRefreshToken becomes refreshToken. Inputs
        /// that are not given are skipped.
        /// </summary>
        protected internal override void MapRequestAttributes (AttributeRow prms)
        {
            if(!OperationHelper.Bh(prms.GetAttr("AuthMode"))) {
	            prms.SetAttr("authmode", prms.GetAttr("AuthMode").ToUpper());
            }
            if(!OperationHelper.Bh(prms.GetAttr("Scope"))) {
	            prms.SetAttr("scope", prms.GetAttr("Scope"));
            }
            if(!OperationHelper.Bh(prms.GetAttr("CallbackURL"))) {
	            prms.SetAttr("redirect_uri", prms.GetAttr("CallbackURL"));
            }
            if(!OperationHelper.Bh(prms.GetAttr("ApprovalPrompt"))) {
	            prms.SetAttr("approval_prompt", prms.GetAttr("ApprovalPrompt").ToUpper());
            }
            if(!OperationHelper.Bh(prms.GetAttr("ResponseType"))) {
	            prms.SetAttr("response_type", prms.GetAttr("ResponseType").ToUpper());
            }
            if(!OperationHelper.Bh(prms.GetAttr("AccessType"))) {
	            prms.SetAttr("access_type", prms.GetAttr("AccessType").ToUpper());
            }
            // This check runs after AccessType has been copied, so APP mode always ends with
            // access_type OFFLINE, whatever the user passed.
            if(!OperationHelper.Bh(prms.GetAttr("authmode"))) {
                string authMode = prms.GetAttr("authmode");
                if(StringHelper.V(authMode, "APP")) {
                    prms.SetAttr("access_type", "OFFLINE");
                }
            }
            if(!OperationHelper.Bh(prms.GetAttr("OAuthRefreshToken"))) {
	            prms.SetAttr("refreshToken", prms.GetAttr("OAuthRefreshToken"));
            }
            if(!OperationHelper.Bh(prms.GetAttr("Verifier"))) {
	            prms.SetAttr("code", prms.GetAttr("Verifier"));
            }
        }

        /// <summary>
        /// Each output is copied only when present, and its ggl: copy is cleared only in that case.
        /// </summary>
        protected internal override void MapResponseAttributes (AttributeRow sprms)
        {
            if(!OperationHelper.Bh( sprms.GetAttr("authtoken"))) {
    	        sprms.SetAttr("OAuthAccessToken", sprms.GetAttr("authtoken"));
                sprms.ClearAttrs("ggl:authtoken");
            }
            if(!OperationHelper.Bh( sprms.GetAttr("refresh_token"))) {
    	        sprms.SetAttr("OAuthRefreshToken", sprms.GetAttr("refresh_token"));
                sprms.ClearAttrs("ggl:refresh_token");
            }
            if(!OperationHelper.Bh( sprms.GetAttr("expires_in"))) {
    	        sprms.SetAttr("ExpiresIn", sprms.GetAttr("expires_in"));
                sprms.ClearAttrs("ggl:expires_in");
            }
            if(!OperationHelper.Bh( sprms.GetAttr("url"))) {
    	        sprms.SetAttr("URL", sprms.GetAttr("url"));
                sprms.ClearAttrs("ggl:url");
            }
        }
    }
}
