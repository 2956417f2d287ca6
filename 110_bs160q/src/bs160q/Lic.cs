namespace bs160q 
{ 
	using System;

	internal class Lic : LBr, Ze
	{
		public String fx() {
			String val = "<rsb:info title='[ rss:attr | s3link(sharedkey, accesskey, bucket, path) ]' desc='Retrieves the link required " +
		"for S3.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Amazon.' required=true />" +
		"<input name=accesskey   desc='The access key used to access Amazon.' required=true /><input name=bucket      desc='The bucket used to access Amazon.' required=true /><input name=path        desc='The path within the bucket " +
		"for your Amazon account.' required=true /><output desc='The link required for S3.'/></rsb:info>";

			return val;
		}

		public override String sQ(String attr, String[] parms)
		{
			// Fewer than four parameters throws Lva with the name "missingparameters".
			if(parms.Length < 4)
			{
				throw new Lva("missingparameters", "You must provide at least a sharedkey, accesskey, bucket, and path in order to retrieve a link");
			}
			// Each value is inserted as it is, with no encoding applied.
			String value = "s3://" + parms[2] + ".s3.amazonaws.com/" + parms[3]
                + "?SharedKey=" + parms[0] + "&AccessKey=" + parms[1];
			return value;
		}
	}
}
