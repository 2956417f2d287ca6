using System;


namespace rvp220H
{

	/// <summary> Utility for OAuth authorization code flows with browser-based
	/// user agents.
	/// </summary>
	internal class IKZ : ell
	{
	/// <summary> Utility containing methods needed to perform OAuth authorization
	/// code flow.
	/// </summary>
	protected internal IdS F;

	public void Xc(CWh context)
	{
		this.F = IdS.xE(context);
	if (!ShP.wL(context.jp("scope")))
	{
		this.F.mQ().l("scope", context.jp("scope"));
	}
	this.hv(context, this.F);
	string authMode = context.jp("AuthMode");
	try
	{
		if (!ShP.wL(authMode) && ShP.yW(authMode, "WEB"))
		{
			Ivu.F(this.F, context, true, 0);
		}
		else
		{
			Ivu.F(this.F, context, true, 1);
		}
	}
	catch (SFC ex)
	{
		string descriptionName = ShP.yP(context.jp("errorDescriptionParameterName"), "error_description");
		string errorCode = (string) this.F.mj().A("error");
		if (!ShP.wL(errorCode) && ShP.wL(this.F.e()))
		{
			string message = ShP.Yk(errorCode);
			string description = (string) this.F.mj().A(descriptionName);
			if (!ShP.wL(description))
			{
				message = message + " : " + ShP.Yk(description);
			}
			throw IKu.q("500", message);
		}
		if (ex.H().Equals("Timeout. Please try again."))
		{
			throw IKu.q("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
		}
		throw ex;
	}
	// Tokens need to be set to connection.

	S(context, this.F);
	}

	public virtual void hv(CWh context, IdS oauth)
	{
	}

	/// <summary> Sets the access and refresh tokens in the connection. </summary>
	public virtual void S(CWh context, IdS oauth)
	{
		context.NM("OAuthAccessToken", oauth.Le());
		context.NM("OAuthRefreshToken", oauth.KQ());
		context.NM("ExpiresIn", oauth.Kw()+"");
		context.sk();
	}

	public string XL()
	{
		string text = "";
		return text;
	}
	}
}
