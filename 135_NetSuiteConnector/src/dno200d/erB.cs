/*
 * Reads a JSON response while capturing its paging values: count, offset, totalResults and hasMore
 * from the top-level json object. Every value is still passed on to the base handler, and erF
 * exposes the captured values to the paging loops.
 */
namespace dno200d
{
using System;
using System.Data.SqlTypes;
using System.Data.Common;
using System.Security.Cryptography;

internal class erB : mB
{
  public int count = 0;
  public int offset = 0;
  public int totalResults = 0;

  public bool hasMore = false;

  public erB(wvy args) : base(args) {}
  
  /// <summary>
  /// Checks the current path for each value. A value that fails to parse is ignored and the
  /// previous field value is kept. base.w runs for every value whether or not it matched a paging
  /// path.
  /// </summary>
  public override void w(string s)
	{
		string path = this.aku.ToString();

		try
		{
			if (path.Equals("/json/count"))
			{
				this.count = Av.VW(s, this.count);
			}
			else if (path.Equals("/json/offset"))
			{
				this.offset = Av.VW(s, this.offset);
			}
			else if (path.Equals("/json/totalResults"))
			{
				this.totalResults = Av.VW(s, this.totalResults);
			}
			else if (path.Equals("/json/hasMore"))
			{
				this.hasMore = Av.VB(s, this.hasMore);
			}
		}
		catch (Exception)
		{}

		base.w(s);
	}
}
}
