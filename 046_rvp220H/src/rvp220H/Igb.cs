using System;

namespace rvp220H
{
	
	/// <summary> Receives the raw response content from the network interface
	/// and adds it to the result as one attribute.
	/// </summary>
	internal partial class Igb : IKg
	{
	/// <summary> Either Base64 encode contents or Raw content. </summary>
	private readonly Igb.ri encoding;
	/// <summary> The name of the response attribute. </summary>
	private readonly System.String responseAttribute;
	/// <summary> Data structure of response content. </summary>
	protected internal Snb Q = new Snb();
	/// <summary> Toggles adding item to result. </summary>
	private bool storeContent = true;

	/// <summary> Constructor sets whether content should be Base64 encoded. </summary>
	public Igb(CWh context):base(context)
	{
		encoding = this.ParseEncoding(context.jp("RawResponseDialect_Encoding_Option"));
		this.responseAttribute = ShP.wL(context.jp("RawResponseDialect_Response_Attr_Option")) ? w : context.jp("RawResponseDialect_Response_Attr_Option");
	}

	/// <summary> Setter for data storer flag. </summary>
	public void D(bool store)
	{
		storeContent = store;
	}

	public override void Zh(string contentType)
	{
	}

	public override void Zw(CWh context)
	{
	}

	public override void ZY(object source)
	{
	}

	public override void ivL()
	{
	}

	/// <summary> Stores all response data. </summary>
	public override void kf(char[] buffer, int offset, int count)
	{
		Q.C(new string(buffer, offset, count));
	}

	/// <summary> If content should be stored, add input item with the captured
	/// content.
	/// </summary>
	public override void ivU()
	{
		if (storeContent)
		{
			this.v.sU().jZ(true);
			this.v.NM(this.responseAttribute, this.EncodeContent());
			this.v.sk();
		}
	}

	/// <summary> Applies the requested encoding. </summary>
	private string EncodeContent()
	{
		string content = encoding == Igb.ri.Base64 ? ShP.Yi(Q.W()) : Q.W();
		return content;
	}

	/// <summary> Parses how the content is encoded. </summary>
	private Igb.ri ParseEncoding(string option)
	{
		Igb.ri result;
		if (ShP.yW(option, "Base64"))
		{
			result = Igb.ri.Base64;
		}
		else
		{
			result = Igb.ri.Raw;
		}
		return result;
	}

	/// <summary> Default name of the response attribute. </summary>
	public static String w = "response";
	}
}
