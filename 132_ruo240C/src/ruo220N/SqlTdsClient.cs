/*
 * Builds a fresh UHO per m call from the stored configuration and the channel's OS() and Og().
 */
using ruo220N;

namespace ruo220N
{
	internal sealed class SqlTdsClient
	{
		protected internal kU dce;

		public SqlTdsClient(kU config)
		{
			this.dce = config;
		}

		public ll m(Ull channel)
		{
			ll result = new UHO(this.dce, channel.OS(), channel.Og());
			return result;
		}
	}
}
