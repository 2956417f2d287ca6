/*
 * Passes each call on to the field n, acting as a thin wrapper around it; only fuL(item) and xa
 * add steps of their own.
 */
namespace dpp230u
{
	internal sealed class WCs : dpp230u.WCO, dpp230u.WCh
	{
		public void fuC(bool value)
		{
			this.n.fuC(value);
		}

		public void fuu(bool value)
		{
			this.n.fuu(value);
		}

		public override void xa()
		{
			base.xa();
			this.n.xa();
		}

		public void fuL(dpp230u.WCE item)
		{
			// When x is nonzero, it is first handed to V, j and n and then reset to 0, so the next
			// call skips this step.
			bool isEmpty = this.x == 0L;
			if (!isEmpty)
			{
				this.V.E(this.x);
				this.j.d(this.x);
				this.n.fuy(this.x);
				this.n.n();
				this.x = 0L;
			}
			this.n.fuL(item);
		}

		public void Co(byte[] buffer, int offset, int count)
		{
			this.n.Co(buffer, offset, count);
		}

		public void he(int value)
		{
			this.n.he(value);
		}

		public void fue(int value)
		{
			this.n.fue(value);
		}

		public void fuC()
		{
			this.n.fuC();
		}

		public void fuL()
		{
			this.n.fuL();
		}

		public void fuG(string text)
		{
			this.n.fuG(text);
		}

		public void fuy(long value)
		{
			this.n.fuy(value);
		}
	}
}
