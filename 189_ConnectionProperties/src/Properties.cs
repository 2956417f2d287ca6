/*
 * Properties section, descriptor 115, exposing message id at field 0, content type at 6 and
 * content encoding at 7.
 */
namespace ConnectionProperties
{
	internal sealed class Properties : DescribedValue
	{
		public string MessageId(bool noYTerm)
		{
			DescribedValue value = base.GetField(0);
			// Absent or format-64 ids yield an empty string, formats 161 and 177 come back as
			// plain text, and any other id is rendered as JSON using noYTerm.
			bool flag = value == null || value.FormatCode() == 64;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				bool flag2 = value.FormatCode() == 161 || value.FormatCode() == 177;
				if (flag2)
				{
					result = value.AsString();
				}
				else
				{
					result = value.ToJson(noYTerm);
				}
			}
			return result;
		}
		public string ContentType()
		{
			string g = ReadSymbol(base.GetField(6), "");
			string result = g;
			return result;
		}
		public string ContentEncoding()
		{
			string g = ReadSymbol(base.GetField(7), "");
			string result = g;
			return result;
		}
		public void SetMessageId(string messageId)
		{
			// Null or empty text stores null, which clears the field; Message.BuildEncoded relies
			// on this to drop content type and encoding.
			base.SetField(StringUtil.IsNullOrEmpty(messageId) ? null : DescribedValue.FromString(messageId), 0);
		}
		public void SetContentType(string contentType)
		{
			base.SetField(StringUtil.IsNullOrEmpty(contentType) ? null : DescribedValue.FromSymbol(contentType), 6);
		}
		public void SetContentEncoding(string contentEncoding)
		{
			base.SetField(StringUtil.IsNullOrEmpty(contentEncoding) ? null : DescribedValue.FromSymbol(contentEncoding), 7);
		}
		public Properties()
		{
			base.SetDescriptor(DescribedValue.FromULong(115L));
			this.SetFormatCode(192);
		}
	}
}
