/*
 * Fills in the OAuth hooks of StoredProcedures. Before the operation runs, friendly property names
 * are copied to the lowercase parameter names; afterwards, token results are copied to friendly
 * output names and their ggl:-prefixed forms are cleared. The hooks run for every operation this
 * class dispatches, and each value is copied only when present.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using System.Xml;
using System.Net.Security;
using System.Web;

using System.Web.UI;

using EvdeFen.Java;
using MelmeTro;
using Microsoft.Win32;
using System.IO.IsolatedStorage;
using System.Management;
using Core;

namespace GmailAdoOps
{
	class OAuth : StoredProcedures
	{
        protected internal override void ConvertOAuthInputIfOAuthExchange(Xml input)
        {
            // AuthMode, ApprovalPrompt, ResponseType and AccessType are upper-cased when copied;
            // Scope and CallbackURL are copied unchanged.
            if (!input.GetAttr("AuthMode").Equals(""))
                input.SetAttr("authmode", input.GetAttr("AuthMode").ToUpper());

            if (!input.GetAttr("Scope").Equals(""))
                input.SetAttr("scope", input.GetAttr("Scope"));

            if (!input.GetAttr("CallbackURL").Equals(""))
                input.SetAttr("redirect_uri", input.GetAttr("CallbackURL"));

            if (!input.GetAttr("ApprovalPrompt").Equals(""))
                input.SetAttr("approval_prompt", input.GetAttr("ApprovalPrompt").ToUpper());

            if (!input.GetAttr("ResponseType").Equals(""))
                input.SetAttr("response_type", input.GetAttr("ResponseType").ToUpper());

            if (!input.GetAttr("AccessType").Equals(""))
                input.SetAttr("access_type", input.GetAttr("AccessType").ToUpper());

            // This runs after AccessType is copied, so APP mode forces access_type to OFFLINE even
            // when another access type was given.
            if (!input.GetAttr("authmode").Equals(""))
            {
                string mode = input.GetAttr("authmode");
                if (ReBus.EqualsIgnoreCase(mode, "APP"))
                    input.SetAttr("access_type", "OFFLINE");
            }

            // The refresh token and the verifier are passed on as refreshToken and code.
            if (!input.GetAttr("OAuthRefreshToken").Equals(""))
                input.SetAttr("refreshToken", input.GetAttr("OAuthRefreshToken"));

            if (!input.GetAttr("Verifier").Equals(""))
                input.SetAttr("code", input.GetAttr("Verifier"));
        }

        /// <summary>
        /// Each result that is present is copied to its column name, for example authtoken to
        /// OAuthAccessToken and expires_in to ExpiresIn, and then its ggl:-prefixed attribute is
        /// cleared.
        /// </summary>
        protected internal override void ProcessOAuthOutputIfOAuthExchange(Xml output)
		{
            if (!output.GetAttr("authtoken").Equals(""))
            {
                output.SetAttr("OAuthAccessToken", output.GetAttr("authtoken"));
                output.ClearAttrs("ggl:authtoken");
            }

            if (!output.GetAttr("refresh_token").Equals(""))
            {
                output.SetAttr("OAuthRefreshToken", output.GetAttr("refresh_token"));
                output.ClearAttrs("ggl:refresh_token");
            }

            if (!output.GetAttr("expires_in").Equals(""))
            {
                output.SetAttr("ExpiresIn", output.GetAttr("expires_in"));
                output.ClearAttrs("ggl:expires_in");
            }

			if (!output.GetAttr("url").Equals(""))
			{
				output.SetAttr("URL", output.GetAttr("url"));
				output.ClearAttrs("ggl:url");
			}
		}
	}
}
