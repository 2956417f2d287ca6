/*
 * Holds a set of string settings and an optional nested erL. CopyTo copies these values onto
 * another instance, going down the nested chain.
 */
namespace dno200d
{
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;

internal class erL
{
	/// <summary>
	/// When the target has no nested object, one of the same concrete type as the source's is
	/// created, then filled recursively. An existing nested object on the target is reused whatever
	/// its type. Strings are assigned, not rebuilt.
	/// </summary>
	public void CopyTo(erL target)
	{
		if ((target.authfilenavigator == null) && (authfilenavigator != null))
		{
			if (authfilenavigator is ert)
			{
				target.authfilenavigator = new ert();
			}
			else if (authfilenavigator is erq)
			{
				target.authfilenavigator = new erq();
			}
			else
			{
				target.authfilenavigator = new erL();
			}
		}

		if ((target.authfilenavigator != null) && (authfilenavigator != null))
		{
			authfilenavigator.CopyTo(target.authfilenavigator);
		}

		target.DoctypeObj = DoctypeObj;
		target.Doctype = Doctype;
		target.Clazz = Clazz;
		target.Loginmsg = Loginmsg;
		target.Key = this.Key;
		target.interns = interns;
		target.languages = languages;
		target.video = this.video;
		target.elements = elements;
		target.Dependencies = Dependencies;
		target.Networks = Networks;
		target.Authtype = Authtype;
		target.UseUrl = this.UseUrl;
	}

	public erL() {}

	public erL authfilenavigator = null;

	public string DoctypeObj = "";
	public string Doctype = "";
	public string Clazz = "";
	public string Loginmsg = "";
	public string Key = "";
	public string interns = "";
	public string languages = "";
	public string video = "";
	public string elements = "";
	public string Dataurl = "";
	public string Dependencies = "";
	public string Networks = "";
	public string Authtype = "";
	public bool UseUrl = false;
}

}
