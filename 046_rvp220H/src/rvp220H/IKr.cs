using System;

namespace rvp220H
{
	/// <summary> Root class for REST dialects. </summary>
	internal partial class IKr : IKQ, Sar, SPd, SFu, Sbt, Sbu, Sbo
	{
	/// <summary> Network interface. Used to interact with the service. </summary>
	public SaW I;

	/// <summary> User specified connection settings. Configures the network
	/// interface. Also used to format requests and responses.
	/// </summary>
	public Sbv n;

	/// <summary> Receives the response content from the network interface. </summary>
	public IKg A;
	/// <summary> Decodes the response content with its character encoding. </summary>
	private ShS responseDecoder;
	/// <summary> The exception to be thrown. </summary>
	protected internal System.Exception M = null;

	/// <summary> Response content returned from the service. </summary>
	protected internal Snb gfj = new Snb();

	/// <summary> A limit on the content stored in the response. </summary>
	private int contentLimit = 1024;

	public IKr()
	{
		this.ResetCharset();
	}

	public IKr(CWh context)
	{
		k = context;
		A = ivp();
		this.ResetCharset();
	}

	public override void ivt()
	{
		if (k.jY("OpSettings") != null)
		{
			this.n = (IgX) k.jY("OpSettings");
		}
		else
		{
			this.n = new IgX();
		}
		try
		{
			((IgX) this.n).S(k.sL());
			k.NQ("OpSettings", this.n);
		}
		catch (System.Exception ex)
		{
			this.M = ex;
		}
		A = ivp();
		((IgX) this.n).P(A.S());
		this.o(((IgX) this.n).m(), this.n.hl());
		if (((IgX) this.n).u() && A != null)
		{
			A.ZY(this);
		}
		this.ResetCharset();
		this.o(((IgX) this.n).T());
	}

	/// <param name="url">The url of the remote resource. </param>
	/// <param name="content">The request content. </param>
	public virtual void o(string url, string content)
	{
		this.ZX(content);
		ZO(url);
	}

	/// <param name="url">The url of the remote resource. </param>
	public virtual void o(string url)
	{
		try
		{
		this.I.r(url);
		}
		catch (SFC ex)
		{
		this.M = ex;
		if (this.M is IKr.rN)
		{
			this.M = null;
		}
		}
		finally
		{
		k.NQ("OpSettings", null);
		this.I.K();
		}
		this.ZM(this.M);
	}

	/// <summary> Returns the response content as a string with "utf-8"
	/// encoding.
	/// </summary>
	public string H(string url)
	{
		string text = H(url, "utf-8");
		return text;
	}

	/// <summary> Returns the response content as a string. </summary>
	/// <param name="encoding">The string encoding. </param>
	public string H(string url, string encoding)
	{
		string text = null;
		try
		{
			text = new SbM().y(this.I, url, encoding);
		}
		catch (SFC ex)
		{
		this.ZM(ex);
		}
		finally
		{
		this.I.K();
		}
		this.ZM(this.M);
		return text;
	}

	/// <summary> Returns the response content as a byte array. </summary>
	public byte[] J(string url)
	{
		byte[] data = null;
		try
		{
			data = new SbM().C(this.I, url);
		}
		catch (SFC ex)
		{
		this.ZM(ex);
		}
		finally
		{
		this.I.K();
		}
		this.ZM(this.M);
		return data;
	}

	/// <summary> Adds the content to the settings. </summary>
	/// <param name="content">Non-url request content. </param>
	public virtual void ZX(string content)
	{
		if (this.n == null)
		{
			this.n = new IgX();
		}
		this.n.e(k.sL());
		this.n.og(content);
		this.n.wM(true);
		ivk();
		iva();
	}

	/// <param name="url">The url of the remote resource. </param>
	public virtual void ZO(string url)
	{
		this.I = new SaW(this.n);
		this.I.F(this);
		this.I.T(url);
	}

	public virtual void ZO(byte[] data)
	{
		this.I = new SaW(this.n);
		this.I.F(this);
		this.I.V(data);
	}

	/// <summary> Tells this object to perform any necessary cleanup tasks. </summary>
	public virtual void H()
	{
		try
		{
			A.ivU();
		}
		catch (SFC ex)
		{
		this.M = ex;
		}
	}

	/// <summary> Sets the service media types. </summary>
	public virtual void ivk()
	{
		Iga type = ((IgX) this.n).P();
		if (type == Iga.Json || type == Iga.JsonPath || type == Iga.JsonArray || type == Iga.JsonLines || type == Iga.JsonTemplate || type == Iga.JsonRaw || type == Iga.Default)
		{
			this.n.wQ("application/json");
			this.n.x("application/json");
		}
		else if (type == Iga.Xml || type == Iga.XPath || type == Iga.XmlArray || type == Iga.XmlTemplate || type == Iga.XmlRaw)
		{
			this.n.wQ("application/xml");
			this.n.x("application/xml");
		}
	}

	/// <summary> Returns an inputitem object based on request type. </summary>
	public virtual IKg ivp()
	{
		IKg receiver = IKg.V(((IgX) this.n).P(), k);
		if (((IgX) this.n).u())
		{
			receiver.ZY(this);
		}
		return receiver;
	}

	/// <summary> Interprets the exception and throws it with proper
	/// formatting.
	/// </summary>
	public virtual void ZM(System.Exception error)
	{
		if (error != null)
		{
			if (error is Sng)
			{
				throw (Sng) error;
			}
			if (error is SFC)
			{
				throw (SFC) error;
			}
			throw new SFC("ExecuteRequest", ShP.YR(error));
		}
		if (A.G != null)
		{
			System.Exception cause = A.G.pE();
			if (cause != null)
			{
				throw new SFC("ExecuteRequest", ShP.YR(cause));
			}
		}
		else if (A.H == 0 || A.H == 1)
		{
			SbP parser = new SbP(this.I.W(), this.n);
			parser.T(true);
			parser.H(gfj.S());
			if (!ShP.wL(k.jp("")))
			{
				gfj.r();
			}
			if (!ShP.wL(parser.I()))
			{
				throw new SFC("500", parser.I());
			}
		}
	}

	/// <summary> Assigns the provided token or basic credentials to the
	/// connection.
	/// </summary>
	public virtual void iva()
	{
		string token = k.jp("token");
		if (ShP.wL(token))
		{
			token = k.jp("authtoken");
		}
		string user = k.jp("user");
		string password = k.jp("password");
		bool basicAuth = ShP.yW(k.jp(""), "basic");
		if (!ShP.wL(token))
		{
			this.n.wj("Bearer " + token);
		}
		else if (basicAuth && !(user == null && password == null))
		{
			this.n.wj("Basic " + ShP.Yi(user + ":" + password));
		}
		else if (!ShP.yW(k.jp(""), "none"))
		{
			if (basicAuth)
			{
				throw IKu.q("500", "Username and Password must be specified.");
			}
			throw IKu.q("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
		}
	}

	public int x()
	{
		return contentLimit;
	}

	/// <returns>A copy of the preserved response content. </returns>
	public string g()
	{
		string content = gfj.W();
		return content;
	}

	private void ResetCharset()
	{
		string charset = "utf-8";
		if (k != null)
		{
			try
			{
				string configured = k.jp("charset");
				if (!ShP.wL(configured))
				{
					charset = configured;
				}
			}
			catch (SFC)
			{
			}
		}
		this.responseDecoder = new ShS(charset, (SFu) this);
		if (A is IKt)
		{
			((IKt) A).F(charset);
		}
	}

	public virtual void LR(int code, string text)
	{
	}

	public virtual void Lv(string name, int code, string text)
	{
	}

	public virtual void Lj(int code, string text)
	{
	}

	public virtual void pj(int step)
	{
		if (step == 1)
		{
			H();
		}
	}

	public virtual void LG(int code, string text)
	{
	}

	public virtual void LB(string name, string value)
	{
		if (ShP.yW(name, "Content-Type"))
		{
			A.Zh(value);
			if (value.ToLower().Contains("charset"))
			{
				string charset = ICY.J(value, value.ToLower().IndexOf("charset") + 8);
				if (charset.Contains(";"))
				{
					charset = ICY.F(charset, 0, charset.IndexOf(";"));
				}
				if (ShP.yW(charset, "windows-31j"))
				{
					charset = "shift_jis";
				}
				charset = ShP.Xh(charset);
				try
				{
					this.responseDecoder = new ShS(charset, (SFu) this);
					if (A is IKt)
					{
						((IKt) A).F(charset);
					}
				}
				catch (System.Exception ex)
				{
					try
					{
						Sgu connection = (Sgu) k.jY("connection");
						eSd log = connection.hN();
						log.fk(3, "300", ex);
					}
					catch (SFC)
					{
					}
					this.ResetCharset();
				}
			}
		}
	}

	public virtual void @is(int code, string name, string value)
	{
	}

	public virtual void Ls(string name, bool[] flags)
	{
	}

	public virtual void w(string first, string second, string third, string fourth, string fifth, bool flag)
	{
	}

	public virtual void iL(byte[] data, string first, string second, string third, bool[] flags)
	{
	}

	public virtual void pZ(string text)
	{
	}

	public virtual void av(int code)
	{
		gfj.r();
	}

	public virtual void Li(string name, int code, string text)
	{
	}

	public virtual void ik(int kind, long position, int count, byte[] data)
	{
		if (kind == 1 && this.M == null)
		{
			try
			{
				if (gfj.b() < contentLimit)
				{
					gfj.W(data);
				}
				this.responseDecoder.u(data, 0, data.Length);
			}
			catch (System.Exception ex)
			{
			this.M = ex;
			}
		}
	}

	public virtual void LY(char[] buffer, int offset, int count)
	{
		A.kf(buffer, offset, count);
	}

	public virtual void NG(CWh context)
	{
		Of(context.sU());
	}

	public virtual void NB(eKe<IlW> items)
	{
	}
	}

}
