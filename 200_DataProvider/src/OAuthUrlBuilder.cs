/*
 * Builds OAuth endpoint URLs for a named cloud and tenant, and holds small checks used during
 * authentication. The authorize and token URLs share one base of login host, optional tenant,
 * "oauth2/" and, for version 2, "v2.0/". The admin-consent URL is built separately and has no
 * "oauth2/" segment.
 */
using System;

namespace DataProvider
{
	internal class OAuthUrlBuilder
	{
		/// <summary>
		/// CHINA, GERMANY, USGOVT and USGOVTDOD choose their own hosts, with the last two sharing
		/// one. Any other name gets the default host. A null cloud throws NullReferenceException
		/// from Equals.
		/// </summary>
		private static string GetLoginHost(string cloud)
		{
			string text = "https://login.microsoftonline.com/";
			bool flag = cloud.Equals("CHINA");
			if (flag)
			{
				text = "https://login.chinacloudapi.cn/";
			}
			else
			{
				flag = cloud.Equals("GERMANY");
				if (flag)
				{
					text = "https://login.microsoftonline.de/";
				}
				else
				{
					flag = cloud.Equals("USGOVT");
					if (flag)
					{
						text = "https://login.microsoftonline.us/";
					}
					else
					{
						flag = cloud.Equals("USGOVTDOD");
						if (flag)
						{
							text = "https://login.microsoftonline.us/";
						}
					}
				}
			}
			return text;
		}
		public static string BuildAuthorizeUrl(string cloud, string tenant, int version)
		{
			string text = OAuthUrlBuilder.BuildOAuthBaseUrl(cloud, tenant, version) + "authorize";
			return text;
		}
		public static string BuildTokenUrl(string cloud, string tenant, int version)
		{
			string text = OAuthUrlBuilder.BuildOAuthBaseUrl(cloud, tenant, version) + "token";
			return text;
		}
		/// <summary>
		/// Example: BuildTokenUrl(cloud, "mytenant", 2) returns host +
		/// "mytenant/oauth2/v2.0/token". A tenant that fails the vO test drops that segment, and
		/// any version other than 2 drops "v2.0/".
		/// </summary>
		private static string BuildOAuthBaseUrl(string cloud, string tenant, int version)
		{
			string text = OAuthUrlBuilder.GetLoginHost(cloud);
			bool flag = !StringUtil.vO(tenant);
			if (flag)
			{
				text = string.Concat(new string[]
				{
					text,
					tenant,
					"/"
				});
			}
			text += "oauth2/";
			flag = (version == 2);
			if (flag)
			{
				text += "v2.0/";
			}
			return text;
		}
		public static string BuildAdminConsentUrl(string cloud, string tenant, int version)
		{
			string text = OAuthUrlBuilder.GetLoginHost(cloud);
			bool flag = !StringUtil.vO(tenant);
			if (flag)
			{
				text = text + tenant + "/";
			}
			flag = (version == 2);
			if (flag)
			{
				text += "v2.0/";
			}
			text += "adminconsent";
			return text;
		}
		public static bool CheckConsentRequired(bool matchValues, string expected, string value, string fallback)
		{
			return OAuthUrlBuilder.IsConsentRequired(matchValues, new string[]
			{
				expected
			}, value, fallback);
		}
		/// <summary>
		/// When matchValues is true, the answer is StringUtil.tg on the array and value. Otherwise
		/// it depends only on whether fallback passes the vO test.
		/// </summary>
		public static bool IsConsentRequired(bool matchValues, string[] array, string value, string fallback)
		{
			bool flag = !matchValues;
			bool result;
			if (!flag)
			{
				result = StringUtil.tg(array, value, true);
			}
			else
			{
				result = !StringUtil.vO(fallback);
			}
			return result;
		}
		/// <summary>
		/// Throws a ParseException naming the option when value fails the vO test.
		/// </summary>
		public static void RequireNonEmpty(string value, string name)
		{
			bool flag = !StringUtil.vO(value);
			if (!flag)
			{
				throw new ParseException(name + " is required to authenticate.");
			}
		}
	}
}
