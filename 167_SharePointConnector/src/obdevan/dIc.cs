namespace obdevan
{
	/// <summary>
	/// Query capability rules: gYO expressions named count are refused and TM refuses every gIe
	/// expression; all other checks go to dTR.
	/// </summary>
	internal class dIc : dTR
	{
		public dIc()
		{
			a = true;
		}

		// Internal Helper Methods
		protected internal override bool Tq(gIs expression)
		{
			if (expression is gYO && Lc.Mx("count", expression.O()))
			{
				return false;
			}
			else
			{
				return base.Tq(expression);
			}
		}

		protected internal override bool TM(gIe expression)
		{
			return false;
		}
	}
}
