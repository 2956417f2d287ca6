/*
 * Sends mail. Without an Id, it builds a Message JSON from Subject, Body_Content, ToRecipients and
 * Attachments and sends it to Url + "me/microsoft.graph.sendmail". With an Id, it calls
 * "me/Messages/{Id}/send" with no body. The bearer token is read after d(input), and "result" is
 * set to the literal "result".
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Text;

using evdefen.util;
using evdefen.security;

namespace cx160D
{
	internal class FbT : FNs, cr
	{
		public void vs(Fia input)
		{
			d(input);
			var accessToken = l.GetAttr("oauthaccesstoken");
			var messageId = input.se("Id");
			string text = "";
			string text2 = "";
			var inputNames = new[]
			{
				"Subject",
				"Body_Content",
				"ToRecipients",
				"Attachments"
			};

			// Parallel by index to inputNames, so Body_Content is written at Message/Body/Content.
			var jsonPaths = new[]
			{
				"Subject",
				"Body/Content",
				"ToRecipients",
				"Attachments"
			};

			var url = input.se("Url");
			var json = new Fsu();
			json.g(false);
			var http = new Fso(U);
			if (FKy.Ov(messageId))
			{
				for (int i = 0; i < inputNames.Length; i++)
				{
					// Empty inputs write no node at all.
					if (!FKy.Ov(input.se(inputNames[i])))
					{
						string text3 = input.se(inputNames[i]);

						if(inputNames[i].Equals("ToRecipients")) 
						{
							// Addresses are split on ";", so "a@x;b@y" gives two EmailAddress
							// objects.
							var values = FKy.Yz(text3,";");
							String val = "[";
							foreach(var address in values ) {
								// Each entry ends with a comma; the last one is trimmed before the
								// array is closed, so the array text is "[{...},{...}]".
								val += "{ \"EmailAddress\": { \"Address\" : \"" + JsonEscape(address) + "\" } },";
							}
							val = val.TrimEnd(',') + "]";
							text3 = val;
							
							// The prebuilt array text is written with FsH.R, while plain fields
							// use FsH.cow.
							json.g("/json/Message/" + jsonPaths[i], text3, FsH.R, false);

						}
						else if(inputNames[i].Equals("Attachments")) 
						{
							
							var values = FKy.Yz(input.se(inputNames[i]),";");
							String val = "[";

							foreach(var attachment in values ) {
								// Each ";"-separated entry has the form "name,content". parts[0]
								// becomes Name and parts[1] becomes ContentBytes.
								var parts = FKy.Yz(attachment,",");
								val += "{ \"@odata.type\": \"#Microsoft.OutlookServices.FileAttachment\", " +  
								" \"Name\": \"" + JsonEscape(parts[0]) + "\", " + 
								"\"ContentBytes\": \"" + JsonEscape(parts[1]) + "\"},";
							}
							val = val.TrimEnd(',') + "]";
							text3 = val;
							
							json.g("/json/Message/" + jsonPaths[i], text3, FsH.R, false);

						}
						else
						{
							json.g("/json/Message/" + jsonPaths[i], text3, FsH.cow, false);
						}
					}
				}
				text = json.ToString();
				http.k("Authorization", "Bearer " + accessToken);
				http.k("Accept", "application/json");
				http.z("application/json");
				http.U(url + "me/microsoft.graph.sendmail");
				http.t(text);
			}
			else
			{
				http.k("Authorization", "Bearer " + accessToken);
				http.k("Accept", "application/json");
				http.z("application/json");
				// An existing message is sent with only the headers and URL, and no JSON body.
				http.U(url + "me/Messages/" + messageId + "/send");
			}
			text2 = http.J();
			input.uw("result", "result");
		}

		public string iY()
		{
			string text = null;
			return text;
		}

		/// <summary>
		/// Escapes quotes, backslashes and control characters, and turns null into an empty string.
		/// </summary>
		private static string JsonEscape(string value)
		{
			if (value == null)
			{
				return "";
			}
			var sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c == '"') sb.Append("\\\"");
				else if (c == '\\') sb.Append("\\\\");
				else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
