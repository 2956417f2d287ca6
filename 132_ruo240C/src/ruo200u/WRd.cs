/*
 * Expression node that holds an @@-prefixed name, which is passed to the base as both arguments.
 * yt clones through Po. Equals compares text through FCQ.L and returns false for input that Xz.Ho
 * flags. AI always gives false, and Ah always gives null.
 */
using ruo199u;

namespace ruo200u
{
	internal class WRd : uRS, uXb
	{
		private readonly string name;

		public WRd(string a):base(a,a)
		{
			this.name = a;
		}

		public override object yt()
		{
			WRd cl = new WRd(this.name);
			cl.Po(this);
			return cl;
		}

		public override bool Equals(string a)
		{
			bool ret;
			if (!Xz.Ho(a))
			{
				ret = FCQ.L(a, this.T());
			}
			else
				ret = false;
			return ret;
		}

		public override bool AI()
		{
			bool ret = false;
			return ret;
		}

		public override uHb Ah()
		{
			uHb ret = null;
			return ret;
		}
	}
}
