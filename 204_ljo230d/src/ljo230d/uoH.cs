/*
 * Visitor that creates a urz plan in Sv, sets its XE flag to false, and then fills it. Plain uoF
 * nodes only register their columns through m, while vM runs the full N pass, which sets XE to
 * true. OG is null until Sv runs.
 */
namespace ljo230d
{
	internal class uoH : uot<urW, uQQ>
	{
		private urW plan;

		internal uoH(uQQ context) : base(context)
		{
		}

		protected override void Sv(uQQ context)
		{
			plan = new urz(context);
			this.SetState(false);
		}

		public override urW OG()
		{
			urW result = plan;
			return result;
		}

		private void SetState(bool value)
		{
			OG().XE(value);
		}

		protected override urW vX(uEJ<uQQ> node, uQQ context)
		{
			// The type check and the cast both use uQQ.
			bool skip = !((object)node is uoF<uQQ>);
			if (!skip)
			{
				((uoF<uQQ>)(object)node).m(OG());
			}
			urW result = OG();
			return result;
		}

		protected override urW vM(uoF<uQQ> node, uQQ context)
		{
			node.N(OG());
			urW result = OG();
			return result;
		}
	}
}
