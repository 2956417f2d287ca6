using System;

namespace rvp220H
{

	/// <summary> Receives/accumulates inputitem values from the network
	/// interface and writes them to a file.
	/// </summary>
	internal class IKt:IKg
	{
	/// <summary> Used to write accumulated results to file. </summary>
	private IIS writer;
	/// <summary> The result file. </summary>
	private System.IO.FileStream fileStream;

	/// <summary> Accumulated result content. </summary>
	protected internal Snb A = new Snb();

	private bool appendMode = false;

	/// <summary> Character encoding for the result file. </summary>
	private string encoding = "utf-8";


	/// <summary> Constructor setting the output file and overwrite or append
	/// mode.
	/// </summary>
	public IKt(CWh context, string path, bool append) : base(context)
	{
	try
	{
		if (append)
		{
			fileStream = new System.IO.FileStream(path, System.IO.FileMode.Append);
		}
		else
		{
			fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create);
		}
		writer = new IIS(fileStream, this.encoding);
	}
	catch (System.IO.IOException ex)
	{
		throw new Snh(ex);
	}
	}

	/// <summary> Sets the character encoding for the accumulated results. </summary>
	public void F(string charset)
	{
		this.encoding = charset;
		A.e(charset);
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

	/// <summary> Writes and accumulates the results. </summary>
	public override void kf(char[] buffer, int offset, int count)
	{
		writer.kv(buffer, offset, count);
		A.W(ShP.bb(new string(buffer, offset, count), this.encoding));
	}

	public override void ivU()
	{
	try
	{
		writer.J();
		fileStream.Close();
	}
	catch (System.IO.IOException ex)
	{
		throw new SFC("500", ShP.YR(ex), (System.Exception) ex);
	}
	}
	}
}
