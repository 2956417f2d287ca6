/*
 * Response parser that, besides BG's handling, captures count, offset, totalResults and hasMore,
 * and the href of the link whose rel is "last".
 */
using System;

namespace dno220A
{
	internal class BiZ : BG
	{
		public int s = 0;

		public int P = 0;

		public int H = 0;

		public string dnj = null;

		public bool f = false;

		/// <summary>
		/// Set by a rel of "last" so the next links href is kept; parse errors are swallowed so
		/// base.F always runs.
		/// </summary>
		private bool lastLinkPending = false;

		public BiZ(UJv input)
			: base(input)
		{
		}

		public override void F(string value)
		{
			string path = all.ToString();
			try
			{
				if (path.Equals("/json/count"))
				{
					s = ap.Iu(value, s);
				}
				else if (path.Equals("/json/offset"))
				{
					P = ap.Iu(value, P);
				}
				else if (path.Equals("/json/totalResults"))
				{
					H = ap.Iu(value, H);
				}
				else if (path.Equals("/json/hasMore"))
				{
					f = ap.Ic(value, f);
				}
				else if (path.Equals("/json/links/rel"))
				{
					string rel = "";
					rel = ap.Ia(value, rel);
					if (ap.IO(rel, "\"last\""))
					{
						lastLinkPending = true;
					}
				}
				else if (path.Equals("/json/links/href") && lastLinkPending)
				{
					dnj = ap.Ia(value, dnj);
					lastLinkPending = false;
				}
			}
			catch (System.Exception)
			{
			}
			base.F(value);
		}
	}
}
