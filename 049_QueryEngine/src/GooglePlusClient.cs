/*
 * Serves as the base for the Google+ commands. It turns on compressed responses, holds the JSON
 * reader its subclasses share, and converts request failures into exceptions. HandleError always
 * throws, and ConvertDate reads one value by path, yielding "" if that read fails.
 */
namespace QueryEngine
{
	using System;

	internal class GooglePlusClient : GoogleServiceClient
	{
		protected internal TextRequestChannel jsonReader = null;

		public GooglePlusClient()
		{
			base.SetCompressResponses(true);
		}

		/// <summary>
		/// Parses only a trimmed message that starts with "{" and ends with "}". The name:value
		/// pairs under /json/error are joined, each preceded by a space, and raised as {0} of the
		/// JSON error message. If a ConnectionRefusedException arises or the text is not shaped
		/// like JSON, the original exception is wrapped in a TimeParseException instead.
		/// </summary>
		protected internal void HandleError(System.Exception e)
		{
			string text = e.Message.Trim();

			if (text.StartsWith("{") && text.EndsWith("}"))
			{
				try
				{
					this.jsonReader = new TextRequestChannel();
					this.jsonReader.i(true);
					this.jsonReader.h("CacheContent=true");
					this.jsonReader.SendText(text);
					this.jsonReader.f("/json/error");
					QueryEngine.TextBuilder details = new QueryEngine.TextBuilder();

					for (int i = 0; i < this.jsonReader.R(); i++)
					{
						string name = this.jsonReader.n(i);
						string value = this.jsonReader.v(i);

						if (!QueryEngine.StringUtil.yv(value))
						{
							details.NV(" ").NV(name).NV(":").NV(value);
						}
					}

					throw GoogleErrorMessages.CreateError("PlusCoreException", "An error occurred when parsing the JSON. Error message: {0}", new object[] { details.ToString() });
				}
				catch (QueryEngine.ConnectionRefusedException)
				{
				}
			}

			throw new QueryEngine.TimeParseException(e);
		}

		/// <summary>
		/// Returns J's result at path e; any exception yields "", so a missing field does not stop
		/// the caller.
		/// </summary>
		protected internal string ConvertDate(string e)
		{
			try
			{
				this.jsonReader.f(e);
				return this.jsonReader.J();
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		public static string BaseUrl = "https://www.googleapis.com/plus/v1/";
		public static string JsonMediaType = "application/json";
	}
}
