/*
 * Wraps a bIw planner and lazily turns it into one ERR through the subclass hook bq. The static c
 * picks the subclass from the planner's level, and a hands out names from one counter shared by
 * all callers.
 */
#pragma warning disable 1591
using System.Linq;
using System.Timers;
using System.Windows.Forms;
using Microsoft.VisualBasic;
namespace eg220n
{
	internal abstract class bIS
	{
		private bIw owner;
		private ERR result;
		protected abstract ERR bq(bIw planner);
		public bIS(bIw owner)
		{
			this.owner = owner;
		}
		/// <summary>
		/// Calls bq only while nothing is cached; a null from bq is not cached, so the next call
		/// runs bq again.
		/// </summary>
		public ERR L()
		{
			if (result == null)
			{
				result = Create();
			}
			return result;
		}
		private ERR Create()
		{
			ERR created = this.bq(owner);
			return created;
		}
		public virtual bool El()
		{
			bool supported = true;
			return supported;
		}
		/// <summary>
		/// Any level not listed here, veI among them, falls to bIh.
		/// </summary>
		public static bIS c(bIw planner)
		{
			bIS strategy;
			switch (planner.c())
			{
				case EGb.ela:
				strategy = new bIJ(planner);
				break;
				case EGb.kuS:
				strategy = new bID(planner);
				break;
				case EGb.soo:
				strategy = new bIn(planner);
				break;
				case EGb.skT:
				strategy = new bII(planner);
				break;
				case EGb.smO:
				strategy = new bIo(planner);
				break;
				case EGb.zmP:
				strategy = new bIq(planner);
				break;
				case EGb.slX:
				strategy = new bIR(planner);
				break;
				case EGb.zOF:
				strategy = new bIl(planner);
				break;
				case EGb.pgY:
				strategy = new bIm(planner);
				break;
				case EGb.nvD:
				strategy = new bIu(planner);
				break;
				case EGb.sdC:
				strategy = new bIV(planner);
				break;
				default:
				strategy = new bIh(planner);
				break;
			}
			return strategy;
		}
		/// <summary>
		/// Appends the next counter value, so a("t") gives "t1000" and the next call "t1001".
		/// </summary>
		public static string a(string prefix)
		{
			string name = string.Concat(prefix, counter++);
			return name;
		}
		private static int counter = 1000;
	}
}
