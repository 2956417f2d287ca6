/*
 * Passes each writer call straight through to an inner writer, except that WriteRecord first
 * writes out any nonzero pending long value, adding it to two totals, before the record itself.
 */
namespace SapHanaConnector
{
	internal sealed class ForwardingWriter : WriterBase, IWriter
	{

		public void SetFirstFlag(bool g)
		{
			inner.SetFirstFlag(g);
		}

		public void SetSecondFlag(bool g)
		{
			inner.SetSecondFlag(g);
		}

		public override void Flush()
		{
			base.Flush();
			inner.Flush();
		}

		public void WriteRecord(Record g)
		{
			// Zero means nothing is waiting; a nonzero value is counted, written as its own entry
			// and reset, so it is never emitted twice.
			bool flag = pendingValue != 0L;
			if (flag)
			{
				primaryTotals.Add(pendingValue);
				secondaryTotals.Add(pendingValue);
				inner.WriteLong(pendingValue);
				inner.EndEntry();
				pendingValue = 0L;
			}
			inner.WriteRecord(g);
		}

		public void Write(byte[] g, int i, int l)
		{
			inner.Write(g, i, l);
		}

		public void WriteCount(int g)
		{
			inner.WriteCount(g);
		}

		public void WriteSize(int g)
		{
			inner.WriteSize(g);
		}

		public void Finish()
		{
			inner.Finish();
		}

		public void Reset()
		{
			inner.Reset();
		}

		public void WriteString(string g)
		{
			inner.WriteString(g);
		}

		public void WriteLong(long g)
		{
			inner.WriteLong(g);
		}
	}
}
