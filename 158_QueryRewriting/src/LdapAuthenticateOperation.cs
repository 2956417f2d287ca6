/*
 * Checks a user's password by binding to the directory. Execute validates the credential inputs.
 * When only a uid is given, AuthenticateByUid binds anonymously, searches under userbasedn for
 * that uid, and the search callback leaves the found DN in AuthenticatedDn. The following
 * ConfigureSession binds with that DN in place of authdn, and the dn, result code, result text and
 * success flag are written as output.
 */
using System;
using System.Security.Permissions;
using System.Text;
using System.Configuration.Assemblies;
namespace QueryRewriting
{
internal class LdapAuthenticateOperation : LdapOperationBase, IPathProvider
	{
	public String GetDescription(){String description="";return description;}
	 	/// <summary>
	 	/// A password is required, and exactly one of AuthUID or AuthDN; AuthUID
	 	/// also requires UserBaseDN. A uid is first resolved to a DN, and ConfigureSession then
	 	/// binds as that DN.
	 	/// </summary>
	 	public void Execute(IFileSystemView input)
	{
    	this.H= input;
		Session= new LdapClient(this);
		OperationName= "authenticate";
		string authDn= StringUtil.na(input.Xa("authdn"), "");
		string authUid= StringUtil.na(input.Xa("authuid"), "");
		if (StringUtil.uu(input.Xa("password")))
		{
			throw LdapErrorMessages.CreateConnectionError("You must provide Password.", new Object[] {});
		}
		if (!StringUtil.uu(authUid) || !StringUtil.uu(authDn) || !StringUtil.uu(input.Xa("password")))
		{
			if (!StringUtil.uu(authUid) && !StringUtil.uu(authDn))
			{
				throw LdapErrorMessages.CreateConnectionError("Either AuthUID or AuthDN must be specified.", new Object[] {});
			}
			if (StringUtil.uu(authUid) && StringUtil.uu(authDn))
			{
				throw LdapErrorMessages.CreateConnectionError("Either AuthUID or AuthDN must be specified.", new Object[] {});
			}
			if (!StringUtil.uu(authUid) && StringUtil.uu(input.Xa("userbasedn")))
			{
				throw LdapErrorMessages.CreateConnectionError("You must provide UserBaseDN when providing AuthUID.", new Object[] {});
			}
			// Only the uid path needs a lookup; with authdn, ConfigureSession binds with it
			// directly.
			if (!StringUtil.uu(authUid) && StringUtil.uu(authDn))
			{
				AuthenticateByUid(input, authUid);
			}
		}
		this.ConfigureSession(OperationName);
		Bind();
		input.lg("dn", Session.C());
		input.lg("resultcode", ""+Session.HB());
		input.lg("result", Session.HC());
		// Yields "TRUE" or "FALSE".
		input.lg("success", (""+IsReferral).ToUpper());
		this.Unbind();
		input.ly("The authentication for " + authDn + " was " + (IsReferral ? "successful" : "unsuccessful") + ".", null);
	}
	
	public void AuthenticateByUid(IFileSystemView input, string uid)
	{
		// Look up the user by uid over an anonymous bind.
		this.ConfigureSession(OperationName);
		Session.Y("");
		Session.sl("");
		Bind();
		Session.Y(input.Xa("userbasedn"));
		Session.KpX(2);
		try
		{
			// The uid is escaped so that characters such as '*' or '(' cannot change the filter;
			// "a*b" becomes "uid=a\2ab".
			Session.sz("uid="+EscapeFilterValue(uid));
		}
		catch(WebRequestException ex)
		{
			ExceptionScope.LogAndRethrow(ex);
		}
		// Still empty when no entry matched the uid.
		if (StringUtil.uu(AuthenticatedDn))
		{
			throw LdapErrorMessages.CreateConnectionError("Could not find user {0}.", new Object[] {uid});
		}
		else
		{
			try
			{
				// Ends the anonymous session before Execute reconfigures the session and binds as
				// the user.
				Session.ve();
			}
			catch(WebRequestException ex)
			{
				ExceptionScope.LogAndRethrow(ex);
			}
		}
	}

	/// <summary>
	/// Applies LDAP filter escaping to backslash, '*', both parentheses and NUL, writing each as a
	/// backslash and two hex digits. Other characters pass through unchanged, and null comes back
	/// as null.
	/// </summary>
	private static string EscapeFilterValue(string value)
	{
		if (value == null)
		{
			return value;
		}
		StringBuilder builder= new StringBuilder(value.Length);
		foreach (char ch in value)
		{
			switch (ch)
			{
				case '\\': builder.Append("\\5c"); break;
				case '*': builder.Append("\\2a"); break;
				case '(': builder.Append("\\28"); break;
				case ')': builder.Append("\\29"); break;
				case '\0': builder.Append("\\00"); break;
				default: builder.Append(ch); break;
			}
		}
		return builder.ToString();
	}
}// class LdapAuthenticateOperation.

}// namespace QueryRewriting.
