namespace rqo150A
{
	class Wch : WRz, lhk
	{
		public void LO(lty input)
		{
			ic request = new ic();

			dp(input, request);
			I(input, request);
			n(input, request);

			if (lGD.BI(input.YC("writetofile")))
			{
				request.mc();

				F(input, request);
				P(input, request);
			}
			else
			{
				// Only this branch adds the FullRequest=True entry, and it does so before mU() is
				// read.
				request.ar("FullRequest=True");

				ht(input, request.mU());
			}
		}

		public string Am()
		{
			lNb builder = new lNb();

			builder.SN("<rsb:info                   desc='Adds a Check in QuickBooks.'>");
			builder.SN(WRU.j);
			builder.SN(WRU.dcr);
			builder.SN(WRU.dcp);
			builder.SN("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			builder.SN(I());
			builder.SN(WRU.N);
			builder.SN(E());
			builder.SN(K());
			builder.SN(WRz.j);
			builder.SN(WRz.H);
			builder.SN(WRz.s);
			builder.SN("</rsb:info>");

			string info = builder.ToString();

			return info;
		}

		/// <summary>
		/// Overrides the base value with a fixed zero.
		/// </summary>
		protected internal override int SY()
		{
			int result = 0;

			return result;
		}
	}
}
