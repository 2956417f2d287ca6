/*
 * bG pages through the results of a CuE query stored under ITERATOR in the state store, so one
 * query can serve several calls. A first call, or one whose rows@next starts with ITERATOR:, emits
 * up to PageSize rows (tEv.AA is given 1000 as its default). Any other call made while an iterator
 * exists calls ar on it and passes the input to CuE through sI. iterate marks the last row of a
 * full page with a new ITERATOR: token, so the next call continues the same query.
 */
using System;
using cx4x0d7;
using System.Security;
using cuu2d0;

namespace cao220y
{
	internal class Cuu : tGa
	{
		#region Public Methods
		public void bG(sns context)
		{
			tBx connection = (tBx)context.Us("connection");

			DCh stateStore = (DCh)context.Us("statestore");
			Dxz iterator = (Dxz)(object)stateStore.Hf("ITERATOR");

			int pageSize = tEv.AA(connection.sn("PageSize"), 1000);
			string next = context.UV("rows@next");

			bool newQuery = iterator == null || (next != null && next.StartsWith("ITERATOR:"));
			if (newQuery)
			{
				if (iterator != null)
				{
					iterate(iterator.B, context, pageSize);
				}
				else
				{
					// rows@next is cleared on the new request so the paging token never reaches
					// CuE.
					sQO request = context.aG();
					tEv.Dt(context.ma(), request, false);
					request.eG("rows@next", null);
					Dxz newIterator = new Dxz();
					newIterator.B = context.ss(new CuE(), request);
					// mw gets five pages' worth, e.g. 5000 when PageSize is 1000.
					newIterator.B.mw(pageSize * 5);
					newIterator.B.mV(1); //expect multiple results
					newIterator.B.mj(tEv.AA(connection.sn("Timeout"), 120));
					stateStore.IU("ITERATOR",newIterator);
					iterate(newIterator.B, context, pageSize);
				}
			}
			else {
				iterator.B.ar();
				context.sI(new CuE(), context.ma());
			}
		}
		#endregion

		#region Private Methods
		private static void iterate(sQk results, sns context, int pageSize) 
		{
			//iterate through the results
			int i;
			try {
				for (i = 0; results.ae() && i < pageSize; )
				{
					i++;
					sQO row = results.aQ();
					// Only the row that fills the page gets a token, and only if it has no
					// rows@next of its own; a short last page gets none, which ends the paging.
					if (i == pageSize && tEv.Un(row.UK("rows@next")))
					{
						row.eG("rows@next", "ITERATOR:" + tEv.D());
					}

					if (row.aX()) {
						context.ml().UU(true);
						context.ml().Um(row.ap());
						context.ml().Ua(row.@as());
					} else
					{
						tEv.Dt(row, context.ml(), false);
					}
					context.af();
				}
			} catch (tmi) {
				results.ar();
				DCh stateStore = (DCh)context.Us("statestore");
				stateStore.Hw("ITERATOR");
				throw;
			}

		}
		#endregion

		#region Inherited Methods
		public string bz() {
			string result = null;
			return result;
		}
		#endregion
	}
}
