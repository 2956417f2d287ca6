using System;
using MelmeTro;

namespace dwo240f
{
	///<summary>
	/// A result transform that keeps paging until N results are found,
	/// if N is defined.
	/// </summary>
	internal class JXC : JXM {
		///<summary>
		/// The input holding the page size.
		/// </summary>
		private static string pageSizeInput = "transform:pageSize";
		
		///<summary>
		/// This holds a guess at if we have more data.
		/// </summary>
		internal bool u = true;
		
		///<summary>
		/// Set when a single row was requested.
		/// </summary>
		private bool isSingleRow;
		
		///<summary>
		/// Hold the key value.
		/// </summary>
		private string keyValue;
		
		///<summary>
		/// The Key Attr.
		/// </summary>
		private string keyAttr;
		
		///<summary>
		/// The option to append the key.
		/// </summary>
		private string urlParam;
		
		///<summary>
		/// The page size to match for done.
		/// </summary>
		private int pageSize;
		
		///<summary>
		/// The counter to look for.
		/// </summary>
		private int rowCount;
		
		///<summary>
		/// Get the PageSize stuff.
		/// </summary>
		public override void TO(MelmeTro.RSBContext context) {
			this.keyAttr = LA.LU(context.GetInput("KeyAttr"), "Id");
			urlParam = context.GetInput("UrlParam");
			rowCount = 0;
			pageSize = LA.LQ(context.GetInput(pageSizeInput), -1);
			isSingleRow = LA.LS(context.GetInput("isSingleRow"), false);
			u = !isSingleRow;
		}
		
		///<summary>
		/// Count the rows input, and fix the output flag.
		/// </summary>
		public override void TA(MelmeTro.RSBItem item) {
			// The page counts as full once rowCount reaches pageSize; a short page ends paging.
			// With the default pageSize of -1, every row sets more to true unless a single row was
			// requested.
			u = (++rowCount) >= pageSize && !isSingleRow;
		}
		
		///<summary>
		/// Store the key attr, if possible.
		/// </summary>
		public override void Tq(MelmeTro.RSBItem item) {
			// The last row's key wins, so the next page starts after that row.
			this.keyValue = item.GetAttr(this.keyAttr);
		}
		
		///<summary>
		/// This is where the magic happens, we make the URL so the
		/// API function generator can know what url to use.
		/// </summary>
		public override void TE(MelmeTro.RSBContext context) {
			string curUrl = context.GetInput("url");
			// If there is a cool attr, lets create the URL.
			if(!LA.Gh(this.keyValue))
			{
				// Find the substring in the string.
				string srchstr = "&" + urlParam + "=";
				// A position of 0 is treated as not found. Everything after the parameter is cut
				// off, so it must be the last one in the URL.
				int pos = curUrl.IndexOf(srchstr);
				string nextUrl = "";
				if(pos > 0)
				{
					nextUrl = curUrl.Substring(0, pos + srchstr.Length) + this.keyValue;
				} else {
					nextUrl = curUrl + srchstr + this.keyValue;
				}
				((gDZ)context.GetObject("pageprovider")).DX(nextUrl);
			}
		}
		
		public override bool fT() {
			bool more = u && rowCount > 0;
			return more;
		}
	}
}
