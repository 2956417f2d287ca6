using System.Windows.Forms;


namespace rqo160w
{
	/// <summary>
	/// Adds a credit card charge in QuickBooks.
	/// </summary>
	internal class rMq : rUZ, drg
	{


        #region Methods

		public void at(rEY input) {
			dqr request = new dqr();
			Ou(input, request);
			l(input, request);
			g(input, request);
	
        	// When dLp.ST of the "writetofile" value is false, the request is flagged
        	// FullRequest=True and its text goes to iL instead.
        	bool defInput = !dLp.ST(input.Ni("writetofile"));

            if (!defInput)
            {
	           	
            	request.Ot();
				r(input, request);
				I(input, request);
            }
            else {
            	request.yf("FullRequest=True");
                iL(input, request.Op());
            }
           
		}

		public string Wp() {
			roC info = new roC();

			info.OQ("<rsb:info             desc='Adds a Credit card charge in QuickBooks.'>");
			info.OQ("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			info.OQ(rUt.f);
        	info.OQ(rUt.N);
            info.OQ(C());
			info.OQ(rUZ.m);
			info.OQ("</rsb:info>");
			string result = info.ToString();

			return result;
		}

		/// <summary>
		/// Returns a fixed zero here.
		/// </summary>
		protected internal override int Qp() {
			int result = 0;
			return result;
		}

        #endregion
	}
}
