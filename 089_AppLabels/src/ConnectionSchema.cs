/*
 * Builds the input and output declaration strings that the HTTP operations join into their
 * descriptions, and provides the helpers those operations call after a request completes.
 * WriteCookieOutputs and WriteHeaderOutputs turn a response's cookie and header maps into named
 * values passed to the RequestContext, and both use SanitizeName to build each name.
 * EncodeBase64Text produces the Base64 text that every operation stores under rss:guid. The static
 * schema strings are the only shared state, and they are built once when the class is first used.
 */
using System;
using System.IO;
using System.Web;
using System.Net.Sockets;
using System.Text;
namespace App.Labels
{
	internal sealed class ConnectionSchema 
	{
		/// <summary>
		/// These output names match the names the operations pass to context.Rl: statuscode,
		/// content and allcookies, plus the cookie: and header: names that the two Write methods
		/// build, where * stands for any suffix.
		/// </summary>
		public static string OutputSchema = "<output name=statuscode     desc='The HTTP status code returned from the request.' /><output name=content        desc='The content of the HTTP response.' /><output name=cookie:*       desc='The cookies returned with the response.' /><output name=allcookies     desc='All of the cookies from the response, returned as a single string.' /><output name=header:*       desc='The headers returned with the response.' />";
		public static string AuthInputSchema = "<input name=user            desc='The username to authenticate with if the authscheme parameter is set to something other than None.' /><input name=password        desc='The password to authenticate with if the authscheme parameter is set to something other than None.' /><input name=authscheme      desc='The authorization mechanism to use. Only relevant if user and password are provided. Valid values are BASIC, DIGEST, and NTLM. Defaults to BASIC.' values='BASIC,DIGEST,NTLM' default='BASIC' />";
		public static string OAuthInputSchema = "<input name='version' values='Disabled,1.0,2.0' default='Disabled' desc='The OAuth version. Use OAuth to authorize the request. Default is Disabled.'/><input name='token' desc='The request token for OAuth.'/><input name='token_secret' desc='The request token secret. OAuth 1.0 only.'/><input name='sign_method' values='HMAC-SHA1,PLAINTEXT' default='HMAC-SHA1' desc='The signature method used to calculate the signature for OAuth 1.0.' /><input name='client_id' desc='The client Id. OAuth 1.0 only.'/><input name='client_secret' desc='The client secret. OAuth 1.0 only.'/>";
		/// <summary>
		/// A name ending in # is an indexed input; the post and put operations read paramname and
		/// paramvalue by index and require equal counts.
		/// </summary>
		public static string ParameterSchema = "<input name=paramname#  desc='The name for each parameter to pass with the request.'/><input name=paramvalue# desc='The value for each parameter to pass with the request.'/>";
		/// <summary>
		/// Static initializers run in textual order, so OutputSchema must stay declared above this
		/// field. If it came after, it would still be null here and the concatenation would
		/// silently drop the output declarations. Because CommonSchema ends with OutputSchema,
		/// every operation that includes CommonSchema inherits those outputs.
		/// </summary>
		public static string CommonSchema = (SchemaResources.L("http") + SchemaResources.h("http", "header") + SchemaResources.h("http", "cookie") + "<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' /><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='charset'           desc='The charset of exchange/transferred data.' default='UTF-8'/><input name=httpversion      desc='Version of the HTTP protocol to use.' values='1.0,1.1' default='1.1' /><input name=cookie:*         desc='Any cookies to add to the request.' /><input name=followredirects  desc='Whether or not to follow HTTP redirects.' values='TRUE,FALSE' default='TRUE' /><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' />" + OutputSchema);
		/// <summary>
		/// Keeps only '@', ASCII digits and ASCII letters, and drops every other character, so
		/// 'ASP.NET_SessionId' becomes 'ASPNETSessionId' and a name made only of dropped characters
		/// becomes empty. Distinct keys can collapse to one name: 'a-b' and 'ab' both give 'ab'. A
		/// null name throws NullReferenceException at name.Length.
		/// </summary>
		private static string SanitizeName(string name)
		{
			string result = "";
			string sanitized;
			int i = 0;
			while(i < name.Length)
			{
				bool keep;
				char c = name[i];
				// Only the ASCII ranges count, so non-ASCII letters such as 'é' are dropped as
				// well.
				if(c != '@' && (c < '0' || c > '9') && (c < 'A' || c > 'Z') && (c < 'a' || c > 'z'))	{
					keep = false;
				}
				else	{
					keep = true;
				}
				bool append = keep;
				if(append)	{
					result += c;
				}
				++i;
			}
			sanitized = result;
			return sanitized;
		}
		/// <summary>
		/// A key whose value is a FieldCollection yields one 'cookie:&lt;name&gt;#' value per
		/// element; any other key is cast to string and yields 'cookie:&lt;name&gt;'. The
		/// allcookies text collects key=value; pairs in the order the keys come, using the raw key
		/// rather than the sanitized one. For example, sid=1 and a-b=[x,y] give
		/// 'sid=1;a-b=x;a-b=y;'. With no keys, allcookies is passed as an empty string.
		/// </summary>
		public static void WriteCookieOutputs(RequestContext context, KeyValueMap cookies)
		{
			string all = "";
			KeyEnumerator keys = cookies.m();
			while(keys.oK())
			{
				string key = (string)keys.oU();
				bool multiple = cookies.J((object)key) is FieldCollection;
				if(multiple)	{
					FieldCollection values = (FieldCollection)cookies.J((object)key);
					for(int v = 0;v < values.O();v++)	{
						string value = (string)values.V(v);
						context.Rl("cookie:" + SanitizeName(key) + "#", value);
						all = all + key + "=" + value + ";";
					}
				}
				else 	{
					string value = (string)cookies.J((object)key);
					context.Rl("cookie:" + SanitizeName(key), value);
					all = all + key + "=" + value + ";";
				}
			}
			context.Rl("allcookies", all);
		}
		/// <summary>
		/// Uses the same naming as WriteCookieOutputs under the 'header:' prefix, but builds no
		/// combined string. A Set-Cookie header with two values yields two 'header:SetCookie#'
		/// values.
		/// </summary>
		public static void WriteHeaderOutputs(RequestContext context, KeyValueMap headers)
		{
			KeyEnumerator keys = headers.m();
			while(keys.oK())
			{
				string key = (string)keys.oU();
				bool multiple = headers.J((object)key) is FieldCollection;
				if(multiple)	{
					FieldCollection values = (FieldCollection)headers.J((object)key);
					for(int v = 0;v < values.O();v++)	{
						string value = (string)values.V(v);
						context.Rl("header:" + SanitizeName(key) + "#", value);
					}
				}
				else 	{
					string value = (string)headers.J((object)key);
					context.Rl("header:" + SanitizeName(key), value);
				}
			}
		}
		/// <summary>
		/// Turns an IOException from Base64Encode into a ConnectorException that carries the
		/// original exception; other exception types pass through unchanged.
		/// </summary>
		public static string EncodeBase64Text(string text)
		{
			string encoded = "";
			try{
				encoded = Base64Encode(text);
			}
			catch(IOException ex)
			{
				throw new ConnectorException((Exception)ex);
			}
			string result = encoded;
			return result;
		}
		/// <summary>
		/// Encodes the ASCII bytes of text with the standard Base64 alphabet built below (A-Z, a-z,
		/// 0-9, '+', '/'), turning each three input bytes into four output characters and padding
		/// the last group with '='. Encoding.ASCII turns each non-ASCII character into '?', so such
		/// text does not round-trip. A null text throws ArgumentNullException from GetBytes. The
		/// result contains no line breaks.
		/// </summary>
		public static string Base64Encode(string text)
		{
			byte[] buffer = new byte[3];
			int count;
			int column = 0;
			char[] alphabet = new char[64];
			int lineLength = 76;
			int index = 0;
			alphabet[index++] = 'A';
			alphabet[index++] = 'B';
			alphabet[index++] = 'C';
			alphabet[index++] = 'D';
			alphabet[index++] = 'E';
			alphabet[index++] = 'F';
			alphabet[index++] = 'G';
			alphabet[index++] = 'H';
			alphabet[index++] = 'I';
			alphabet[index++] = 'J';
			alphabet[index++] = 'K';
			alphabet[index++] = 'L';
			alphabet[index++] = 'M';
			alphabet[index++] = 'N';
			alphabet[index++] = 'O';
			alphabet[index++] = 'P';
			alphabet[index++] = 'Q';
			alphabet[index++] = 'R';
			alphabet[index++] = 'S';
			alphabet[index++] = 'T';
			alphabet[index++] = 'U';
			alphabet[index++] = 'V';
			alphabet[index++] = 'W';
			alphabet[index++] = 'X';
			alphabet[index++] = 'Y';
			alphabet[index++] = 'Z';
			alphabet[index++] = 'a';
			alphabet[index++] = 'b';
			alphabet[index++] = 'c';
			alphabet[index++] = 'd';
			alphabet[index++] = 'e';
			alphabet[index++] = 'f';
			alphabet[index++] = 'g';
			alphabet[index++] = 'h';
			alphabet[index++] = 'i';
			alphabet[index++] = 'j';
			alphabet[index++] = 'k';
			alphabet[index++] = 'l';
			alphabet[index++] = 'm';
			alphabet[index++] = 'n';
			alphabet[index++] = 'o';
			alphabet[index++] = 'p';
			alphabet[index++] = 'q';
			alphabet[index++] = 'r';
			alphabet[index++] = 's';
			alphabet[index++] = 't';
			alphabet[index++] = 'u';
			alphabet[index++] = 'v';
			alphabet[index++] = 'w';
			alphabet[index++] = 'x';
			alphabet[index++] = 'y';
			alphabet[index++] = 'z';
			alphabet[index++] = '0';
			alphabet[index++] = '1';
			alphabet[index++] = '2';
			alphabet[index++] = '3';
			alphabet[index++] = '4';
			alphabet[index++] = '5';
			alphabet[index++] = '6';
			alphabet[index++] = '7';
			alphabet[index++] = '8';
			alphabet[index++] = '9';
			alphabet[index++] = '+';
			alphabet[index++] = '/';
			ByteReader reader = new ByteReader(Encoding.ASCII.GetBytes(text));
			CharWriter writer = new CharWriter();
			while(true)
			{
				// A count of -1 returns everything written so far; counts of 1 to 3 each write one
				// four-character group.
				count = reader.Cd(buffer);
				string result;
				switch(count)
				{
				case -1:
					result = writer.ToString();
					return result;
				// With one byte, the group is two characters plus '=='. For 'M' (0x4D), 0x4D>>2 =
				// 19 gives 'T', and (0x4D<<4)&0x30 = 0x10 = 16 gives 'Q', so the result is 'TQ=='.
				case 1:
					writer.CQ(alphabet[buffer[0] >> 2 & 0x3f]);
					writer.CQ(alphabet[(buffer[0] << 4) & 0x30]);
					writer.CQ('=');
					writer.CQ('=');
					break;
				// With two bytes, the group is three characters plus one '='; the third character
				// uses only the low four bits of the second byte, shifted up by 2.
				case 2:
					writer.CQ(alphabet[buffer[0] >> 2 & 0x3f]);
					writer.CQ(alphabet[((buffer[0] << 4) & 0x30) + ((buffer[1] >> 4) & 0x0f)]);
					writer.CQ(alphabet[((buffer[1] << 2) & 0x3c)]);
					writer.CQ('=');
					break;
				// With a full group, 'Man' (0x4D 0x61 0x6E) splits into the 6-bit values 19, 22, 5
				// and 46, which give 'TWFu'.
				case 3:
					writer.CQ(alphabet[buffer[0] >> 2 & 0x3f]);
					writer.CQ(alphabet[((buffer[0] << 4) & 0x30) + ((buffer[1] >> 4) & 0x0f)]);
					writer.CQ(alphabet[((buffer[1] << 2) & 0x3c) + ((buffer[2] >> 6) & 0x03)]);
					writer.CQ(alphabet[buffer[2] & 0x3f]);
					break;
				}
				column += 4;
				if(column == lineLength)	{
					column = 0;
				}
			}
		}
	}
}
