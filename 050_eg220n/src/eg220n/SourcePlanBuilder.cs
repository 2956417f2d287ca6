namespace eg220n
{
	internal class SourcePlanBuilder : PlanBuilder<bSZ, bnc>
	{
		internal SourcePlanBuilder(bnc context) : base(context)
		{
		}

		/// <summary>
		/// Runs from the base constructor, so result is set here, not by a field initializer.
		/// </summary>
		protected override void Initialize(bnc context)
		{
			this.result = new bhK(context);
			this.SetOption(false);
		}

		public override bSZ ET()
		{
			return this.result;
		}

		private void SetOption(bool value)
		{
			this.ET().Pn(value);
		}

		/// <summary>
		/// Only a node that is a boh of bnc gets the result handed to it; any other node just
		/// returns the current result.
		/// </summary>
		protected override bSZ CreateFromGeneric(bDG<bnc> node, bnc context)
		{
			bool flag = node is boh<bnc>;
			if (flag)
			{
				((boh<bnc>)node).a(this.ET());
			}
			return this.ET();
		}

		protected override bSZ CreateFromSpecific(boh<bnc> handle, bnc context)
		{
			handle.c(this.ET());
			return this.ET();
		}

		private bSZ result = null;
	}
}
