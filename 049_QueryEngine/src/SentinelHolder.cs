/*
 * Exposes one shared instance, holding the default Sentinel value, through the static Instance
 * field.
 */
namespace QueryEngine
{
	internal partial class SentinelHolder
	{
		private SentinelHolder(SentinelHolder.Sentinel value)
		{
			this.value = value;
		}

		public static SentinelHolder Instance = new SentinelHolder(default(SentinelHolder.Sentinel));

		private SentinelHolder.Sentinel value;
	}
}
