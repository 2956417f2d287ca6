/*
 * Formats XML responses through a Ga builder, or a Gc when aggregate mappings exist, configured
 * from the tables that jFp.Y loads.
 */
using MelmeTro;
using dwo230R;
using cwh230R;
namespace dwo230R
{
	internal class jeK : jFp
	{
		public Ga g = null;

		public jeK()
		{
		}

		public jeK(MelmeTro.RSBContext context) : base(context)
		{
		}

		public override void ns()
		{
			base.ns();
			g.dE(v);
		}

		public override void sl(string text)
		{
			g.b(text);
		}

		/// <summary>
		/// Runs from the base constructor. The builder is created once, sub-repeat paths are merged
		/// into the repeat list through d.R, and aggregates go to the builder only when there are
		/// some.
		/// </summary>
		public override void sj(MelmeTro.RSBContext context)
		{
			Y(context);
			bool skip = !(g == null);
			if (!skip)
			{
				g = (this.W.W() == 0) ? new Ga(context) : new Gc(context);
			}

			d.R(r);
			skip = this.W.W() <= 0;
			if (!skip)
			{
				g.ye(this.W);
			}
		}

		public override void sy(object target)
		{
			bool skip = target == null || !(target is Qx);
			if (!skip)
			{
				g.E((Qv)target);
			}
		}

		/// <summary>
		/// Hands the repeat list and element mappings to the builder, so it must follow sj; the
		/// context constructor ensures that order.
		/// </summary>
		public override void nn()
		{
			g.yy(d);
			g.ye(dgr);
		}

		public override void Of(char[] buffer, int offset, int count)
		{
			g.F(buffer, offset, count);
		}

		/// <summary>
		/// Does nothing when no builder exists, as after the parameterless constructor.
		/// </summary>
		public override void nc()
		{
			bool skip = g == null;
			if (!skip)
			{
				g.A();
			}
		}

		public override string nf()
		{
			string text = null;
			text = g.H();
			return text;
		}
	}

}
