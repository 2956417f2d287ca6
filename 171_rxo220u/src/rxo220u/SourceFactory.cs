/*
 * Stores a string and builds a new nested Source from it on each call to the explicit JYG.R
 * implementation. Each Source creates one ARh on first use, keeps it in bbx, and returns that same
 * instance on later calls.
 */
namespace rxo220u
{
	internal sealed class SourceFactory : JYG
	{
		private sealed class Source : tV
		{
			public Source(string text) : base(text)
			{
			}

			public override MB HM()
			{
				if (this.bbx == null)
				{
					this.bbx = new ARh(this);
				}
				return this.bbx;
			}
		}
		private string text;
		public SourceFactory(string text)
		{
			this.text = text;
		}
		tV JYG.R()
		{
			return new SourceFactory.Source(this.text);
		}
	}
}
