/*
 * Builds one HTML img tag per attribute value, each pointing at a Google Charts gom chart. fz
 * returns the descriptor of the call syntax, and Jh assembles the tags, reading label, width and
 * height by position.
 */
namespace valritec
{
	// Use Google's Charts API to draw a meter representation of the numeric attribute.
	internal class ARF : gU
	{
		public string fz()
		{
			var info = "<rsb:info title='[rss:attr | googlemeter([label][, integer_width][, integer_height])]' desc='Returns a Google-o-meter chart pointing to the specified attribute value.'><ns prefix='Graphic'    name='http://www.formatters.example/formatters/graphics' /><input name='label'  desc='The optional chart label.' default='' /><input name='width'  desc='The optional width of the chart. Default is 400.' default='400' /><input name='height' desc='The optional height of the chart. Default is 600.' default='600' /><output desc='Google-o-meter chart pointing to the specified attr value.'/></rsb:info>";
			return info;
		}

        public string Jh(string[] values, string[] parameters)
		{
		    var html = "";
		    // Width and height default to 225 by 125; the second and third parameters replace
		    // them.
		    var width = "225";
		    var height = "125";

		    if (parameters.Length > 1)
		    {
		        width = parameters[1];
		    }

		    if (parameters.Length > 2)
		    {
		        height = parameters[2];
		    }

		    for (var index=0; index < values.Length; index++)
		    {
		        var label = values[index] + '%';
			    // Without a label parameter, a value of 42 is labelled 42%; with one, every chart
			    // shares that label.
			    if (parameters.Length > 0)
			    {
				    label = parameters[0];
			    }

				html += "<img src='";
				html += "http://chart.apis.google.com/chart?chs=" + EncodeQueryValue(width) + "x" + EncodeQueryValue(height) + "&cht=gom&chd=t:" + EncodeQueryValue(values[index]) + "&chl=" + EncodeQueryValue(label);
				html += "'>";
		    }

		    var result = html;
			return result;
		}

		private static string EncodeQueryValue(string text)
		{
			// Null becomes empty, and apostrophes are escaped so that no value can end the
			// single-quoted src attribute.
			return System.Uri.EscapeDataString(text ?? "").Replace("'", "%27");
		}
		
		public ARF()
		{
	}
    }
}
