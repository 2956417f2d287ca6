/*
 * Handles a credit card credit request by filling one parameter set through three helper passes,
 * then choosing between two finishing paths from the request's "writetofile" value; it also
 * assembles an XML info block describing its inputs.
 */
using rns;

namespace rqo160w
{
	/// <summary>
	/// Implements the AddCreditCreditTask task.
	/// 
	/// Adds a Credit card credit in QuickBooks.
	/// </summary>
	class rMr : rMd, drg
	{
		#region Declarations

		#endregion

		#region Public methods

		public void at(rEY p_request)
		{
			// A new parameter set per call keeps values from leaking between requests.
			dqp l_parameters = new dqp();
			Oa(p_request, l_parameters);
			r(p_request, l_parameters);
			q(p_request, l_parameters);

			if (dLp.ST(p_request.Ni("writetofile")))
			{
				l_parameters.Ps();
				A(p_request, l_parameters);
				X(p_request, l_parameters);
			}else
			{
				// Only the non-file path marks the request as full before handing it on.
				l_parameters.py("FullRequest=True");
				iL(p_request, l_parameters.PW()); 
			}
		}

		public string Wp()
		{
			roC l_builder = new roC();

			l_builder.OQ("<rsb:info             " + 
				"desc='Adds a Credit card credit in QuickBooks.'>");

			// Fragments are appended in sequence, so this order is the order within the info
			// markup.
			l_builder.OQ(rUt.f);
			l_builder.OQ("<input name='outputitem'         " + 
				"desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>");
			l_builder.OQ(rUt.N);
			l_builder.OQ(h());
			l_builder.OQ(rMd.eak);
			l_builder.OQ("</rsb:info>");

			return l_builder.ToString();
		}

		#endregion
		#region Protected methods
		/// <summary>
		/// Returns zero on every call.
		/// </summary>
		protected override internal int Qp()
		{
			return 0;
		}
		#endregion
	}
}
