using System;
using System.Collections.Generic;

namespace alteRex
{
	/// <summary>
	/// This provider extends the XNW class and requests data from the Graph API and parses the JSON results.
	/// </summary>
	internal abstract class XNy : XNW
	{
		/// <summary>
		/// Set the relative xpath for the results in the response xml. Default is /json/data
		/// </summary>
		private string resultsXPath = "/json/data";
		/// <summary>
		/// List of xpaths that when appended with result xpath create a unique row terminal node.
		/// </summary>
		private Xef<string> rowXPaths = new Xef<string>();
		/// <summary>
		/// Set the xpath for continuation page token for the results in the response xml. Default is empty.
		/// </summary>
		private string pageTokenXPath = "";
		/// <summary>
		/// Alternative to configure xml parser features.
		/// </summary>
		private XHz columnMap = new XHz();
		
		/// <summary>
		/// Alternative to configure xml parser features.
		/// </summary>
		private XHz outputMap = new XHz();

		/// <summary>
		/// Sets the relative endpoint of the results.
		/// </summary>
		/// <param name="xpath">Results XPath</param>
		public void v(string xpath)
		{
			resultsXPath = xpath;
		}

		/// <summary>
		/// Sets the relative xpath of the row column results.
		/// </summary>
		/// <param name="xpath">Row Column XPath</param>
		public void y(string xpath)
		{
			rowXPaths.Add(xpath);
		}

		/// <summary>
		/// Optional page token location.
		/// </summary>
		/// <param name="xpath">Token Results XPath</param>
		public void C(string xpath)
		{
			pageTokenXPath = xpath;
		}

		/// <summary>
		/// Add a core custom map to the internal filter, using overridable methods.
		/// </summary>
		/// <param name="xpath">XPath statement to evaluate</param>
		/// <param name="column">default column name</param>
		public void A(string xpath, string column)
		{
			columnMap.A(xpath, column);
		}

		/// <summary>
		/// Add a core custom map, using overridable methods.
		/// </summary>
		/// <param name="xpath">XPath statement to evaluate.</param>
		/// <param name="destination">Destination in XML output.</param>
		public void g(string xpath, string destination)
		{
			outputMap.A(xpath, destination);
		}

		/// <summary>
		/// Process the actual search and store results in QType provided. Has built-in multi-page support.
		/// </summary>
		/// <param name="query">QType input sent from the client and platform.</param>
		/// <param name="path">Relative path of the API for this provider.</param>
		/// <exception cref="CoreException"/>
		/// <exception cref="PseudoColumnsException"/>
		/// <exception cref="OAuthException"/>
		/// <exception cref="Exception"/>
		public void P(XfQ query, string path)
		{
			ccp = query;
			var http = new XyX(ccp.YS());
			try
			{
				var json = http.lm(path);
				var builder = new Xyg(query);

				// Post Processing fields
				columnMap.A("/json/error/message", "errormessage");
				columnMap.A("/json/data/paging/next", "Nextpage");
				columnMap.A("/json/paging/next", "Nextpage");

				builder.n(Xyg.Y);
				bool aggregateFormat = XOa.iO(query.Yx("AggregateFormat"));
				if (!aggregateFormat)
				{
					builder.z(query.Yx("AggregateFormat"));
				}

				var aggregateMap = new XHz();
				for (int i = 0; i < query.YJ("RelativeAggregateXPaths"); i++)
				{
					aggregateMap.A(resultsXPath + "/" + query.Sm("RelativeAggregateXPaths", i), query.Sm("RelativeAggregateXPathName", i));
				}

				builder.B(aggregateMap);
				builder.h(outputMap);

				if (!XOa.iO(pageTokenXPath))
				{
					builder.P(resultsXPath + pageTokenXPath);
				}

				rowXPaths.Insert(0, resultsXPath);

				builder.O(json, columnMap, rowXPaths, true);
			}
			catch (Exception ex)
			{
				if (!XOa.iO(http.kc()))
				{
					W(http.kc(), XOa.nu(ex));
				}
				else
				{
					throw new XOQ(ex);
				}
			}
			finally
			{

				if (!http.kJ())
				{
					http.kI();
				}
			}
		}
	}
}
