/*
 * Sets hjj to Custom before base.bA, then calls c("Region", false). A CustomURL for which JJ
 * returns false is stored with "/" appended when VG(text, "/", true) returns false, and
 * usevirtualhosting is set to "false". Otherwise c("usevirtualhosting", false) runs.
 */
namespace AmazonS3Metadata
{
	internal class S3RegionConfigurator : gHc
	{
		public override void bA(IActionContext info, ConnectionOptions options, IPropertyBag settings)
		{
			hjj = gHc.fw.Custom;

			base.bA(info, options, settings);
			c("Region", false);
			string text;
			bool test1 = ResponseDecoder.JJ(options.kA("CustomURL"));
			if (!test1)
			{
				text = options.kA("CustomURL");

				test1 = ResponseDecoder.VG(text, "/", true);

				if (!test1)
				{
					text += "/";
				}

				settings.LJ("CustomURL", text);

				settings.LJ("usevirtualhosting", "false");
			}
			else
			{
				c("usevirtualhosting", false);
			}

			ConnectionHelper.j(settings, (S3Connection)(object)options);
		}
	}
}
