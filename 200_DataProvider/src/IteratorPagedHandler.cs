/*
 * Pages through a source in batches and keeps its iterator between requests in the context's
 * "StateStore" cache under "ITERATOR". A cached iterator is reused unless probing it raises
 * ParseErrorDetails. In that case, or when none is cached, a new one is created from Source
 * (falling back to the operation factory), given the Timeout setting and stored. Any
 * DetailedException during a batch drops the cached iterator before rethrowing.
 */
namespace DataProvider {
	internal abstract class IteratorPagedHandler : PagedQueryHandler {
		#region Members

		protected internal IIdentified     Source   = null;	// is nothing but underlying
		
		//this queue will be used to retain conversational state in it rather than ado's reader
		protected internal bnZ	Iterator;
		//this determines how many rows are process at a time
		protected internal int			BatchSize;
		#endregion

		protected IteratorPagedHandler() {
		}
		
		public override void SendRequest() {
			BatchSize			= StringUtil.tk(settings.Lf("PageSize"), 1000);

			ICacheEntry	  by	  = (ICacheEntry) context.Lk("StateStore");
			Iterator			  = (bnZ) by.Fetch("ITERATOR");
			if(Iterator != null) {
				try {
					Iterator.M.OL();
				} catch(DetailedException ex) {
					if(ex is ParseErrorDetails) {
						Iterator		  = null;
					}
					else if(StringUtil.vO(context.La("rows@next"))) {
						//This means we've read all the data.
						return;
					}
				}
			}
			if(Iterator != null) {
				Process(by);
			} else {

				ResolveCursor();

				if(Source == null) {
					Source	= operationFactory;
				}
				Iterator		= new bnZ();
				context.XD("OpSettings", opSettings);
				Iterator.M		= context.XR(Source, settings);

				int timeout		= StringUtil.tk(settings.Lf("Timeout"), 300);
				Iterator.M.Ny(timeout);

				Iterator.M.NX(BatchSize*5);
				Iterator.M.Na(1);
				by.Store("ITERATOR", Iterator);

				Process(by);
			}
		}

		private void Process(ICacheEntry by) {
			try {
				FetchBatch();
			} catch(DetailedException) {
				by.Remove("ITERATOR");
				throw;
			}
		}

		public virtual void FetchBatch() {
			int count		= 0;
			// A batch stops after BatchSize rows or as soon as OL returns false, whichever comes
			// first.
			while(Iterator.M.OL() && count < BatchSize) {
				Iterator.M.NQ(context);
				count++;
			}
		}
	}
}
