/*
 * Receives network callbacks, and most of them do nothing. ik feeds body chunks of kind 1 into
 * responseDecoder until the first failure, and LY passes characters on to itemSink.
 */
using System;

namespace rvp220H
{

	internal class IKo : Sar, SPd, SFu
	{
	private SjS itemSink;

	/// <summary> Preserves and provides access to the service's response. </summary>
	private ShS responseDecoder;

	/// <summary> Holds exception if one occurs. </summary>
	private SFC error;

	public void LR(int code, string text)
	{
	}

	public void Lv(string name, int code, string text)
	{
	}

	public void Lj(int code, string text)
	{
	}

	public void pj(int step)
	{
	}

	public void LG(int code, string text)
	{
	}

	public void LB(string name, string value)
	{
	}

	public void @is(int code, string name, string value)
	{
	}

	public void Ls(string name, bool[] flags)
	{
	}

	public void w(string first, string second, string third, string fourth, string fifth, bool flag)
	{
	}

	public void iL(byte[] data, string first, string second, string third, bool[] flags)
	{
	}

	public void pZ(string text)
	{
	}

	public void av(int code)
	{
	}

	public void Li(string name, int code, string text)
	{
	}

	public void ik(int kind, long position, int count, byte[] data)
	{
		// Once error is set, later chunks are ignored, so the first failure is the one kept.
		if (kind == 1 && error == null)
		{
			try
			{
				responseDecoder.u(data, 0, data.Length);
			}
			catch (System.Exception ex)
			{
			// Exceptions other than SFC are wrapped in Snh, which the assignment shows is an SFC,
			// so error can hold any failure.
			error = ex is SFC ? (SFC) ex : new Snh(ex);
			}
		}
	}

	public void LY(char[] buffer, int offset, int count)
	{
		itemSink.Lc(buffer, offset, count);
	}
	}
}
