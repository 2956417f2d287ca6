namespace rvp220H
{
	/// <summary> Utility to handle auth code retrieval. </summary>
	internal class Igl : ell
	{
	public string XL()
	{
		string text = "";
		return text;
	}

	public void Xc(CWh context)
	{
		IdS oauth = IdS.xE(context);
		if (!ShP.wL(context.jp("scope")))
		{
			oauth.mQ().l("scope", context.jp("scope"));
		}
		hi(context, oauth);
		string url = Ivu.kL(oauth, context, true);
		this.P(context, url);
	}

	public virtual void hi(CWh context, IdS oauth)
	{
	}

	/// <summary> Sets the url parameter needed to kick off auth code flow. </summary>
	public virtual void P(CWh context, string url)
	{
		context.NM("url", url);
		context.sk();
	}
	}
}
