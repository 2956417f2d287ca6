/*
 * Converts between spreadsheet identifiers and Google feed URLs: BuildFeedUrl turns a bare id into
 * a feed URL, and ExtractSpreadsheetId pulls the key back out of a URL.
 */
using System;

using MelmeTro;

namespace App.Models
{
	internal class FeedUrls
	{
		
		public static string BuildFeedUrl(string id, string idType)
		{
			string result, url;
			bool check = !id.StartsWith("https://");
			
			if (!check)
			{
				url = id;
			}
			else
			{
				url = ValidationHelper.dS(id);
				check = !idType.ToLower().Equals("id");
				
				if (!check)
				{
					url = "https://docs.google.com/feeds/id/" + url;
				}
				else
				{
					check = !idType.ToLower().Equals("parentid");
					
					if (!check)
					{
						url = "https://docs.google.com/feeds/default/private/full/" + url;
					}
					else
					{
						throw ErrorFactory.i("Google Exception", "The Id specified is invalid.", new object[]{});
					}
				}
			}
			
			result = url;
			return result;
		}
		
		public static string ExtractSpreadsheetId(string url)
		{
			string result, decoded, spreadsheetId;
			bool check = !(url == null);
			
			if (!check)
			{
				spreadsheetId = null;
			}
			else
			{
				check = !url.StartsWith("https://");
				
				if (!check)
				{
					decoded = ValidationHelper.dC(url);
					var path = decoded;
					char[] separators = new char[1];
					separators[0] = '/';
					var segments = path.Split(separators);
					// When the last path segment has neither ':' nor '.', the call repeats on the
					// URL with that segment removed, so trailing segments such as /private/full
					// are skipped until one that has either character.
					check = segments[segments.Length - 1].Contains(":") || segments[segments.Length - 1].Contains(".");
					
					if (!check)
					{
						spreadsheetId = ExtractSpreadsheetId(StringSplitter.e(url, 0, url.LastIndexOf('/')));
					}
					else
					{
						spreadsheetId = StringSplitter.g(decoded, decoded.LastIndexOf('/') + 1);
					}
				}
				else
				{
					spreadsheetId = url;
				}
			}
			
			result = spreadsheetId;
			return result;
		}
		
		public static string SpreadsheetsFeedUrl = "https://spreadsheets.google.com/feeds/spreadsheets";
		public static string WorksheetsFeedUrl = "https://spreadsheets.google.com/feeds/worksheets";
	}
}
