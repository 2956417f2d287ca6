/*
 * Builds a storage link from its parameters and ignores the attribute value. It derives from the
 * lenient base, so a null attribute is accepted. Parameters 0 to 3 are the shared key, account,
 * container and blob name, and parameter 4 is an optional content type.
 */
namespace bs160q
{
	internal class AzureLinkFormatter : LenientSingleValueFormatter, Ze
	{
		public string fx()
		{
			string text = string.Concat(new string[]
			{
				"<rsb:info title='[ rss:attr | ",
				"azurelink",
				"(sharedkey, account, container, blob [, contenttype]) ]' desc='Retrieves the link required for Azure.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name=sharedkey   desc='The shared key used to access Azure.' required=true /><input name=account     desc='The account used to access Azure.' required=true /><input name=container   desc='The name of the container.' required=true /><input name=blob        desc='The name of the blob.' required=true /><input name=contenttype desc='The optional content type of the file.' /><output desc='The link required for Azure.'/></rsb:info>"
			});
			return text;
		}

		public override string sQ(string value, string[] parameters)
		{
			// Fewer than four parameters raise Lva tagged "missingparameters" instead of the
			// formatter's own tag.
			if (parameters.Length < 4)
			{
				throw new Lva("missingparameters", "You must provide at least a shared key, account, container, and blob name in order to retrieve a link.");
			}
			// The account, container and blob name are inserted exactly as given. Only the shared
			// key goes through LBL.BO.
			string fromAttribute = string.Concat(new string[]
			{
				"mscs://",
				parameters[1],
				".blob.core.windows.net/",
				parameters[2],
				"/",
				parameters[3],
				"?SharedKey=",
				LBL.BO(parameters[0])
			});
			// The content type is appended only when a fifth parameter exists, and it also passes
			// through LBL.BO. Any parameters after the fifth are ignored.
			if (parameters.Length > 4)
			{
				fromAttribute = fromAttribute + "&contentType=" + LBL.BO(parameters[4]);
			}
			return fromAttribute;
		}
	}
}
