/*
 * Gathers rows across pages. EK calls W.Sc repeatedly, adds every row to rows, and uses the first
 * row carrying nextLink as the url for the next call. EN returns the gathered list.
 */
using MelmeTro;
using MelmeTro.ConnectionFramework;
using MelmeTro.QueryFramework;

namespace fx230n
{
	internal class HGv : HGO
	{
		public HGv(aDt context, HWG input, HMK handler) : base(context, input, handler)
		{

		}

		private svD<HWG> rows = new svD<HWG>();

		public override void EK()
		{
			for (;;)
			{
				HWG[] array = this.W.Sc(this.V, this.n);
				this.previousLink = this.nextLink;
				this.firstLinkPending = true;
				HWG[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					HWG row = array2[i];
					this.rows.Add(row);
					bool flag = this.firstLinkPending && !OO.Bg(row.Aj("nextLink"));
					if (flag)
					{
						this.nextLink = row.Aj("nextlink");
						this.n.EE("url", this.nextLink);
						this.firstLinkPending = false;
					}
				}
				// previousLink was saved before this page, so an unchanged nextLink means no new
				// link arrived. This check, and the null check when no link was ever seen, end the
				// loop.
				bool flag2 = this.nextLink == null || OO.hj(this.previousLink, this.nextLink);
				if (flag2)
				{
					break;
				}
			}
		}

		public override svD<HWG> EN()
		{
			return this.rows;
		}

		private bool firstLinkPending = false;

		private string previousLink = "";

		private string nextLink = null;
	}
}
