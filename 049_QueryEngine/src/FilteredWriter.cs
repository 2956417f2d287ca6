/*
 * Wraps another writer held in F and passes its buffering and write calls to F unchanged.
 * FinishFilter runs the base step before F's. SwitchSink first writes out a pending nonzero Q.
 */
namespace QueryEngine {
internal sealed class FilteredWriter : FilterBase, IWriter
{
	public void EnableBuffering(bool enabled)
	{
		F.EnableBuffering(enabled);
	}

	public void DisableBuffering(bool enabled)
	{
		F.DisableBuffering(enabled);
	}

	public override void FinishFilter()
	{
		base.FinishFilter();
		F.FinishFilter();
	}

	public void SwitchSink(FlushMode mode)
	{
		// A nonzero Q is handed to V and G, written to F as a 64-bit value and then cleared. The
		// next switch with nothing pending goes straight to F.SwitchSink.
		if (Q != 0L)
		{
			V.q(Q);
			G.p(Q);
			F.WriteInt64(Q);
			F.a();
			Q = 0L;
		}
		F.SwitchSink(mode);
	}

	public void WriteBytes(byte[] buffer, int offset, int count)
	{
		F.WriteBytes(buffer, offset, count);
	}

	public void WriteInt32(int value)
	{
		F.WriteInt32(value);
	}

	public void WriteIndexed(int index)
	{
		F.WriteIndexed(index);
	}

	public void WriteEnd()
	{
		F.WriteEnd();
	}

	public void WriteEndAll()
	{
		F.WriteEndAll();
	}

	public void WriteText(string text)
	{
		F.WriteText(text);
	}

	public void WriteInt64(long value)
	{
		F.WriteInt64(value);
	}
}
}
