/*
 * Builds one HTML img tag per attribute value, each asking the Google Charts API for a QR code of
 * that value. Width, height and output encoding come from the first three parameters by position,
 * and every query value is escaped by EncodeQueryValue.
 */
namespace valritec
{

	// Creates a QR code image of the attribute with Google's Charts API.
	internal class ARW : gU
    {
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | googleqrcode([integer_width][, integer_height][, encoding])]' desc='Returns a QR code that encodes the attribute value.'><ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' /><input name='width'  desc='The optional width of the output. Default is 400.' default='400' /><input name='height' desc='The optional height of the output. Default is 600.' default='600' /><input name='encoding' desc='The optional encoding of the output. Available encodings are Shift_JIS, UTF-8, or ISO-8859-1. Default is UTF-8.' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
			return info;
		}

        public string Jh(string[] values, string[] parameters)
		{
		    var html = "";
		    var encoding = "UTF-8";
		    // Without parameters, the image request is 150 by 150 with UTF-8 encoding.
		    var width = "150";
		    var height = "150";

		    if (parameters.Length > 0)
		    {
		        width = parameters[0];
		    }

		    if (parameters.Length > 1)
		    {
		        height = parameters[1];
		    }

		    if (parameters.Length > 2)
		    {
		        encoding = parameters[2];
		    }

		    for (var index = 0; index < values.Length; index++)
		    {
				html += "<img src='";
				// The tags are simply concatenated, so an empty values array yields an empty
				// string.
				html += "http://chart.apis.google.com/chart?chs=" + EncodeQueryValue(width) + "x" + EncodeQueryValue(height) + "&cht=qr&chl=" + EncodeQueryValue(values[index]) + "&choe=" + EncodeQueryValue(encoding);
				html += "'>";
		    }

		    var result = html;
			return result;
		}

		private static string EncodeQueryValue(string text)
		{
			// Null becomes empty, and apostrophes are escaped, which keeps each value inside the
			// single-quoted src attribute.
			return System.Uri.EscapeDataString(text ?? "").Replace("'", "%27");
		}
		
		public ARW()
		{
	}
    }
}
