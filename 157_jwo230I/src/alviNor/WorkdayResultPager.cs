/*
 * Reads a JSON response, keeping the text at "/json/total", which L returns through sR.Rm with -1
 * as fallback, and counting each "}" under "/json/data" as a row for T. When G has set an id path,
 * tokens there also call vg and i.Q on its "/id" child, ignoring failures.
 */
using System;

namespace alviNor
{
	internal class WorkdayResultPager : Fj
	{
		private string totalText;

		private int rowCount;

		private string idPath;

		private string idValuePath;

		public WorkdayResultPager(WWY reader) : base(reader)
		{
		}

		public int L()
		{
			return sR.Rm(totalText, -1);
		}

		public int T()
		{
			return rowCount;
		}

		public void G(string path)
		{
			if (!sR.TV(path))
			{
				idPath = Fu.vM(path, false);
				idValuePath = idPath + "/id";
			}
		}

		public override void vy(string token)
		{
			if (akd.L("/json/total") && !sR.TV(akc))
			{
				totalText = akc;
			}
			if (token.Equals("}") && akd.L("/json/data"))
			{
				rowCount++;
			}
			if (idPath != null && akd.L(idPath))
			{
				try
				{
					this.vg();
					i.Q(idValuePath);
				}
				catch (Exception)
				{
				}
			}
			base.vy(token);
		}
	}
}
