/*
 * Forwards each public call to the object in m, adding work only in DxQ, which runs the base
 * version first, and in Dmx.
 */
namespace rcp240Y
{
	internal sealed class eem : eeR, eeN
	{
		public void DfZ(bool enabled)
		{
			this.m.DfZ(enabled);
		}

		public void DmD(bool enabled)
		{
			this.m.DmD(enabled);
		}

		public override void DxQ()
		{
			base.DxQ();
			this.m.DxQ();
		}

		public void Dmx(eeH value)
		{
			// A nonzero jrl is handled once before the new value goes to m: it is passed to
			// base.m.k, jrs.X and m.Dmr, then m.q runs and jrl resets to 0, so the next call skips
			// this block.
			bool flag = jrl != 0L;
			if (flag)
			{
				base.m.k(jrl);
				jrs.X(jrl);
                this.m.Dmr(jrl);
				this.m.q();
				jrl = 0L;
			}
			this.m.Dmx(value);
		}

		public void BB(byte[] buffer, int offset, int count)
		{
			this.m.BB(buffer, offset, count);
		}

		public void ss(int value)
		{
			this.m.ss(value);
		}

		public void Dfs(int value)
		{
			this.m.Dfs(value);
		}

		public void DAs()
		{
			this.m.DAs();
		}

		public void DAZ()
		{
			this.m.DAZ();
		}

		public void Dmp(string text)
		{
			this.m.Dmp(text);
		}

		public void Dmr(long value)
		{
			this.m.Dmr(value);
		}

	}
}
