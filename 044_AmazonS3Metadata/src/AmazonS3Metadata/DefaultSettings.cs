/*
 * Provides one static shared instance whose three name fields are set once, in the static
 * constructor, to "a", "b" and "c".
 */
namespace AmazonS3Metadata
{
	internal class DefaultSettings
	{
		public static DefaultSettings Default;

		public string PrimaryName;

		public string SecondaryName;

		public string TertiaryName;

		static DefaultSettings()
		{
			Default = new DefaultSettings();
			Default.PrimaryName = "a";
			Default.SecondaryName = "b";
			Default.TertiaryName = "c";
		}
	}
}
