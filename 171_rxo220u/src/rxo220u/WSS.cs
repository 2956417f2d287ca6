/*
 * Collects text pieces through te, joins them in insertion order in h, empties them in Y, and in
 * tJ passes itself to writer.f before calling writer.Ps.
 */
namespace rxo220u
{
	internal class WSS : WcB
	{
		internal cup C = new cup();

		public bool q()
		{
			bool result = this.C.j();
			return result;
		}

		public virtual void tJ(WSe writer)
		{
			writer.f(this);
			writer.Ps();
		}

		public virtual void te(string text)
		{
			this.C.Add(text);
		}

		public string h()
		{
			ckS builder = new ckS();
			int count = this.C.O();
			for (int i = 0; i < count; i++)
			{
				builder.Mg(this.C.C(i));
			}
			string result = builder.ToString();
			return result;
		}

		public void Y()
		{
			this.C.Clear();
		}
	}
}
