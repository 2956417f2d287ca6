/*
 * Appends every byte array passed to EZ to one Um owned by this sink, logging an Ad failure at
 * level 2 instead of throwing; VO and JW ignore their input.
 */
using System;
namespace owo220a
{
internal sealed class CompressedChunkSink : GdI
{
	private dG logger;
	private Um output;
	public CompressedChunkSink(dG logger)
	{
		this.logger = logger;
		output = new Um();
	}
	public Um Output()
	{
		Um result;
		result = output;
		return result;
	}
	public int Length()
	{
		int result;
		result = output.s();
		return result;
	}
	public void EZ(byte[] data)
	{
		try
		{
			output.U(data);
		}
		catch (Ad ex)
		{
			dG log = logger;
			int level = 2;
			string format = "Compress failed. Error: {0}";
			string[] args = new string[1];
			args[0] = IF.nW((System.Exception)ex);
			GoY.C(log, level, format, args);
		}
	}
	public void VO(byte[] data)
	{
	}
	public void JW(int code, string message)
	{
	}
}
}
