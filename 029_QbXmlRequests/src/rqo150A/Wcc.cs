using System.Web;
using CoreAPIWrapper;
using Log4NetModule;

namespace rqo150A {
	/// <summary>
	/// Inserts a QuickBooks Credit Card Credit object.
	/// </summary>
	internal class Wcc : WcR, lhk {
		public void LO( lty context ) {
			iW querystr = new iW();

			dc( context, querystr );
			o( context, querystr );
			F( context, querystr );

			// When writetofile is true the request is only prepared, so it is never executed here
			// and FullRequest is never added.
			if ( lGD.BI( context.YC( "writetofile" ) ) ) {
				// don't execute the command by default if WriteToFile is 'true'
				querystr.NP();
				h( context, querystr );
				M( context, querystr );
			} else {
				// Only the executing path marks the request as full before handing the built
				// string to ht.
				querystr.pX( "FullRequest=True" );
				ht( context, querystr.J() );
			}
		}

		/// <summary>
		/// Gets the desc.
		/// </summary>
		public string Am() {
			lNb _s = new lNb();
			_s.SN(@"<rsb:info             desc='Adds a Credit card credit in QuickBooks.'>" );
			_s.SN( EvdeFen.ProviderService.QuickBooks.WRU.j );
			_s.SN( EvdeFen.ProviderService.QuickBooks.WRU.dcr );
			// The outputitem input defaults to transaction and accepts only transaction, lineitem
			// or expenseitem.
			_s.SN(@"<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,expenseitem'/>" );
			_s.SN( EvdeFen.ProviderService.QuickBooks.WRU.dcp );
			_s.SN( n() );
			_s.SN( WcR.U );
			_s.SN( "</rsb:info>" );
			return _s.ToString();
		}

		protected internal override int SY() {
			return 0;
		}
	} // Wcc
}
