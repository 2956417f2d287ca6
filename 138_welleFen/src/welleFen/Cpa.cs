/*
 * A writer that ignores items. pQ copies the byte buffer in context.N.n to the response and
 * flushes it, while wY writes "ERROR:" plus the error text instead. Both rethrow IO failures as
 * CRt.
 */
namespace welleFen {
		sealed class Cpa : CFl, CFB {
		public void ww(Cpl context, CyC item) { 
			}
		public void pQ(Cpl context) { 
			byte[] data = context.N.n; try { if (context.X != null && data != null) { context.X.VU(data); context.X.pR(); }
				} catch(System.IO.IOException exc) { throw new CRt("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + Cjq.e(exc)); }; 
			}
		public void wY(Cpl context, CRt error) { 
			try { if (context.X != null && error != null) { context.X.VU(Cji.L("ERROR:" + Cjq.e(error))); context.X.pR(); }
				} catch(System.IO.IOException exc) { throw new CRt("rsb:write_response", "The MelmeTro Engine failed to write to the response because of the following error. " + Cjq.e(exc)); }; 
			}
		public void pG(Cpl context) { 
			} } }
