/*
 * Holds channel settings as public fields defaulting to enabled, zero offset, null stream, empty
 * strings and non-verbose.
 */
namespace ConnectionProperties
{
	sealed class ChannelOptions
	{
		public bool enabled = true;
		public long offset = 0L;
		public BodyStream window = null;
		public System.String name = "";
		public System.String description = "";
		public System.String text = "";
		public System.String label = "";
		public bool verbose = false;
	}
}
