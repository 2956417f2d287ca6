/*
 * Plain holder of per-channel settings; the constructor starts it enabled at position zero, with
 * no target, empty strings and Verbose off.
 */
namespace NetSuiteConnector
{
	internal sealed class ChannelOptions
	{
		public bool Enabled;

		public long Position;

		public ByteSink Target;

		public string Name;

		public string Path;
		public string Value;
		public string Description;

		public bool Verbose;


		public ChannelOptions()
		{
			Enabled = true;

			Position = 0;

			Target = null;

			Name = "";

			Path = "";
			Value = "";
			Description = "";

			Verbose = false;
		}
	}
}
