using System;

namespace rxo220u
{
	/// <summary>
	/// Provides utility methods to be used for the PutObject procedure.
	/// </summary>
	internal class SRe
	{
		/// <summary>
		/// Sets the ACL of the uploaded object.
		/// </summary>
		public static void h(cef cxt, SIX s3object)
		{
			string accessPolicy = pO.Qf(cxt.kc("AccessPolicy"), "");
			accessPolicy = accessPolicy.ToLower();
			if (accessPolicy.Equals("private"))
			{
				s3object.j(0);
			}
			else if (accessPolicy.Equals("publicread"))
			{
				s3object.j(1);
			}
			else if (accessPolicy.Equals("publicreadwrite"))
			{
				s3object.j(2);
			}
			else if (accessPolicy.Equals("authenticatedread"))
			{
				s3object.j(3);
			}
			else
			{
				s3object.j(4);
			}
		}

		/// <summary>
		/// Determines the mime type for upload from the MimeTypes input parameter or from the default
		/// mime types depending on the file extension.
		/// </summary>
		public static string C(string path, string mimeTypes)
		{
			String extension = pO.V(path).ToUpper();
			String type = "binary/octet-stream";

			// Default mime types.
			if (extension.Equals(".TXT"))
			{
				type = "text/plain";
			}
			else if (extension.Equals(".HTM") || extension.Equals(".HTML"))
			{
				type = "text/html";
			}
			else if (extension.Equals(".GIF"))
			{
				type = "image/gif";
			}
			else if (extension.Equals(".JPG") || extension.Equals(".JPEG"))
			{
				type = "image/jpeg";
			}
			else if (extension.Equals(".PNG"))
			{
				type = "image/png";
			}
			else if (extension.Equals(".CSV"))
			{
				type = "text/csv";
			}

			// Override the default mime types from the MimeTypes input parameter.
			if (!pO.YF(mimeTypes))
			{
				String[] splitOverrideMimeTypes = pO.fg(mimeTypes, false, ",");
				foreach (String overrideMimeType in splitOverrideMimeTypes)
				{
					String[] splitOverrideMimeType = cuZ.q(overrideMimeType, "=");
					if (splitOverrideMimeType.Length >= 2)
					{
						if (extension.Equals(splitOverrideMimeType[0].ToUpper()) || splitOverrideMimeType[0].Equals("*") || splitOverrideMimeType[0].Equals(".*"))
						{
							type = splitOverrideMimeType[1];
						}
					}
				}
			}

			return type;
		}
	}

}
