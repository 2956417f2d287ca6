/*
 * Builds the tags that load hosted YUI or jQuery resources. N emits one tag per element of parts,
 * and the type argument picks the kind of tag: a script tag, a stylesheet link, a DOM-ready script
 * plus style that sets the body class, or the jQuery script tag. Lkm calls it once for each of
 * these kinds.
 */
using System;

using EvdeFen.ODBCm;using EvdeFen.ODBCm.SmartsheetAPI;

namespace EvdeFen.ODBCm.SmartsheetAPI
{
	class Lkr
	{
		public static String N(String files, String type)
		{
			String[] parts = Lja.V(files, ",");
			String html = "", version = "2.8.0r4";
			int offset = -1;
			int i = 0;
			while (i < parts.Length)
			{
				String file = parts[i];
				bool skip = offset >= 0;
				if (!skip)
				{
					// type is lower-cased before each comparison, so "clearBody" from Lkm matches
					// "clearbody"; an unrecognised type adds nothing and returns "".
					type = type.ToLower();
					skip = !type.Equals("javascript");
					if (!skip)
					{
						// The file is appended directly after the version with no separator, so
						// each entry must start with "/", as Lkm's paths do.
						html = html + "<script type=\'text/javascript\' src=\'http://yui.yahooapis.com/" + version + file + "\'></script>\r\n";
					}
					else
					{
						skip = !type.Equals("css");
						if (!skip)
						{
							html = html + "<link rel=\'stylesheet\' type=\'text/css\' href=\'http://yui.yahooapis.com/" + version + file + "\'/>\r\n";
						}
						else
						{
							skip = !type.Equals("clearbody");
							if (!skip)
							{
								// This block does not use file, so a caller should pass exactly
								// one entry; two comma-separated entries would emit it twice.
								html += "<script>YAHOO.util.Event.onDOMReady(function(){" +
									"  document.body.className = \'yui-skin-sam\';});</script><style type=\'text/css\'>" +
									"   body {" +
									"    margin:0;" +
									"    padding:0;" +
									"  }" +
									"  .yui-dt table { width:100%;}</style>";
							}
							else
							{
								skip = !type.Equals("jquery");
								if (!skip)
								{
									html += "<scrip" +
										"t type=\'text/javascript\' src=\'http://ajax.googleap" +
										"is.com/ajax/libs/jquery/1.4/jquery.min.js\'" +
										"></script>";
								}
							}
						}
					}
				}
				i++;
			}
			string result = html;
			return result;
		}
	}
}
