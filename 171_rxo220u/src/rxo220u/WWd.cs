using System;

namespace rxo220u {
internal sealed class WWd : WSS , Wh
{
	private AIf reader = null;

	private string displayName;
	private string reference;

	public override void te(string data)
	{
		reader.Ax(data);
		base.te(data);
	}

	public override void tJ(WSe source)
	{
		reader = new AIf(this, new object());
		reader.AV("CacheContent=false");
		reader.A(false);
		reader.AV("TreatEntityAsText=true");
		reader.G(false);
		reader.AV("PreserveWhitespace=true");
		source.f(this);
		base.tJ(source);
	}

	public string Y()
	{
		return displayName;
	}

	public string j()
	{
		return reference;
	}

	public void sa(string value)
	{
	}

	public void sN(string value)
	{
	}

	public void D(string uri, string name, string qualifiedName, bool flag)
	{
	}

	public void se(string value)
	{
	}

	public void ss(int index, string value)
	{
	}

	public void sW(string value, string[] values)
	{
	}

	public void so(string value)
	{
	}

	public void sr(string value)
	{
	}

	public void sv(string value)
	{
	}

	public void sD(string first, string second)
	{
	}

	public void I(string uri, string name, string qualifiedName, bool flag)
	{
		// The prefix is removed, so for example both x:table and table match.
		int num = name.IndexOf(":");
		if (num >= 0)
		{
			name = cuZ.l(name, num + 1);
		}
		if (name.Equals("table"))
		{
			displayName = reader.AQ("displayName");
			reference = reader.AQ("ref");
		}
	}

	public void sI(string first, string second)
	{
	}
}
}
