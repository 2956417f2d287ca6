/*
 * Builds a send-mail call. When Id satisfies eL, a new message is built as JSON from Subject,
 * Content, ToRecipients and an attachment list, and U is set for the sendMail URL. Otherwise the
 * URL targets messages/{Id}/send and no body is set here.
 */
using System;
using System.Text;

namespace ceo200D
{
	internal class rKw : ruw
	{
		public override void jb()
		{
			string text = this.W.tD("url");
			string text2 = this.W.tD("Id");
			// Attachments is a ;-separated list of name,content pairs, where a content value
			// starting with @ names a file.
			string text3 = this.W.tD("Attachments").rB("");
			bool flag = !this.W.tD("FileName").eL();
			// A FileName input is put in front of that list. FileName a.txt with LocalFile c:\x
			// gives "a.txt,@c:\x;" followed by the existing list; without LocalFile, the
			// ContentBytes input follows the comma instead.
			if (flag)
			{
				string text4 = this.W.tD("FileName") + ",";
				flag = this.W.tD("LocalFile").eL();
				if (flag)
				{
					text4 += this.W.tD("ContentBytes");
				}
				else
				{
					text4 = text4 + "@" + this.W.tD("LocalFile");
				}
				text3 = text4 + ";" + text3;
			}
			// array holds the input names and array2 the matching paths under /json/Message, so
			// Content is written to Body/Content.
			string[] array = new string[]
			{
				"Subject",
				"Content",
				"ToRecipients"
			};
			string[] array2 = new string[]
			{
				"Subject",
				"Body/Content",
				"ToRecipients"
			};
			ni json = new ni();
			json.J(false);
			flag = text2.eL();
			if (flag)
			{
				for (int i = 0; i < array.Length; i++)
				{
					flag = !this.W.tD(array[i]).eL();
					if (flag)
					{
						string text5 = this.W.tD(array[i]);
						flag = array[i].Equals("ToRecipients");
						if (flag)
						{
							// Each ;-separated address becomes { "emailAddress": { "address" : ...
							// } }, and the trailing comma is trimmed, so "a@x;b@y" gives a
							// two-element array. This array is passed with ry.y, while plain
							// fields are passed with ry.b.
							string[] array3 = this.W.tD(array[i]).IF(";");
							string text6 = "[";
							string[] array4 = array3;
							for (int j = 0; j < array4.Length; j++)
							{
								string text7 = array4[j];
								text6 = text6 + "{ \"emailAddress\": { \"address\" : \"" + rKw.EscapeJson(text7) + "\" } },";
							}
							text6 = text6.TrimEnd(',') + "]";
							text5 = text6;
							json.c("/json/Message/" + array2[i], text5, ceo200D.ry.y, false);
						}
						else
						{
							json.c("/json/Message/" + array2[i], text5, ceo200D.ry.b, false);
						}
					}
				}
				flag = !text3.eL();
				if (flag)
				{
					string[] array5 = text3.IF(";");
					string text8 = "[";
					string[] array4 = array5;
					for (int j = 0; j < array4.Length; j++)
					{
						string text9 = array4[j];
						// Entries that satisfy eL are skipped.
						flag = !text9.eL();
						if (flag)
						{
							string[] array6 = text9.IF(",");
							text8 = text8 + "{ \"@odata.type\": \"#Microsoft.OutlookServices.FileAttachment\", \"Name\": \"" + rKw.EscapeJson(array6[0]) + "\", \"ContentBytes\": \"";
							// When the content starts with @, the rest of the string is passed as
							// path with cpt to wq.w. The bytes from wq.v go through wq.Ax into
							// ContentBytes without escaping; any other content value is escaped
							// and used as it is.
							flag = array6[1].StartsWith("@");
							if (flag)
							{
								string path = array6[1].Substring(1);
								byte[] content = wq.v((fKX)wq.w(this.cpt, path));
								text8 += wq.Ax(content);
							}
							else
							{
								text8 += rKw.EscapeJson(array6[1]);
							}
							text8 += "\"},";
						}
					}
					text8 = text8.TrimEnd(',') + "]";
					json.c("/json/Message/Attachments", text8, ceo200D.ry.y, false);
				}
				// The body is the text of json, whose J(false) was set before any field was added.
				this.h = text + this.o + "sendMail";
				this.U = json.ToString();
			}
			else
			{
				this.h = string.Concat(new string[]
				{
					text,
					this.o,
					"messages/",
					text2,
					"/send"
				});
			}
		}
		private static string EscapeJson(string value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}
	}
}
