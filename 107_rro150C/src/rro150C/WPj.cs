/*
 * Builds include markup for a comma-separated list of paths. In the javascript or css mode, each
 * piece returned by WgZ.W becomes a script tag or a stylesheet link under the YUI base address and
 * version. The clearbody and jquery modes instead append a fixed snippet.
 */
namespace rro150C
{
	using System;
	using rro150V;
	using rro150k;

	internal class WPj
	{
		public static string l(string WiFiles, string WiRedirect)
		{
			string[] WiScripts = WgZ.W(WiFiles, ",");
			string WiInclude = "";
			string WiVersionNum = "2.8.0r4";
			bool WiFound = false;

			for (int WiIndex = 0; WiIndex < WiScripts.Length; WiIndex++)
			{
				string WiScript = WiScripts[WiIndex];

				if (!WiFound)
				{
					// The mode is compared in lowercase, so the 'clearBody' passed by WPf matches
					// 'clearbody'. An unrecognised mode adds nothing, which leaves an empty
					// string.
					WiRedirect = WiRedirect.ToLower();

					if (WiRedirect.Equals("javascript"))
					{
						// Each path is appended directly after the version text, so paths start
						// with a slash, as in WPf's lists.
						WiInclude += "<script type='text/javascript' src='http://yui.yahooapis.com/" + WiVersionNum + WiScript + "'></script>\r\n";
					}
					else
					{
						if (WiRedirect.Equals("css"))
						{
							WiInclude += "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + WiVersionNum + WiScript + "'/>\r\n";
						}
						else
						{
							// Fixed snippets are appended once per piece, and WPf passes a single
							// piece so the snippet appears once.
							if (WiRedirect.Equals("clearbody"))
							{
								WiInclude += "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script><style type='text/css'>   body {    margin:0;    padding:0;  }  .yui-dt table { width:100%;}</style>";
							}
							else
							{
								if (WiRedirect.Equals("jquery"))
								{
									WiInclude += "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
								}
							}
						}
					}
				}
			}

			return WiInclude;
		}
	}
}
