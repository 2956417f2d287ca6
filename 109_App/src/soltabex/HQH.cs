namespace soltabex {
	/**
	 * RSBDynamicParallel has two functions. It lets parallel branches to be executed from
	 * a script (command-line or rsb) as a forked process or a thread for a eBusiness scenario.
	 * In case of a eBusiness scenario, it lets the user perform looping of the parallel branches.
	 */
	internal sealed class HQH : HQs {

		/**
		 * Executes the forked out child _cmd. Makes a set of var out to be
		 * input in child. Pushes the out out. Leaves scope
		 * info as it is => copies the whole in-scoped symboltable to child scope.
		 * Child does not touch the parent symbol table at all..all push
		 * and pop happen correctly under protection of scopes.
		 *
		 * @param _rsCtxt The runtime context.
		 * @param _isIncDo True if included.
		 * @throws RSBException If there is an error.
		 * @see rsb.runtime.RSBElement#sexec(rsb.runtime.RSBContext)
		 */
		public override void sK(HLC _rsCtxt , bool _isIncDo) {
			/**
			 * Set the metadata...
			 */
			_rsCtxt.n.E.m(B.j);
			/**
			 * Set the doc to scriptctx's input for resetting purposes...
			 */
			Hvs _input = _rsCtxt.ww("_input");
			// Unlike the base class, only f is added here. The caller's document is not.
			_input.Ah(f);
			/**
			 * This is the array where doc URIs are collected..
			 */
			s = new HTG();
			/**
			 * Move on to exec..
			 */
			try {
				// The previous path is captured before wC replaces it, and sx forwards every
				// document to it.
				_addWI = _rsCtxt.r() ;
				_rsCtxt.wC(this) ;
				B.H(_rsCtxt);
				if(s != null && s.d() > 0) {
					B.j.m().U(_rsCtxt , s) ;
				}
			} finally {
				_rsCtxt.U() ;
				_rsCtxt.n.E.Y();
			}
		}
		public override void sx(HLC _rsCtxt , Hvs _doc)
		{
			// Counts every document, including ones that are not cached.
			_execCounter++;
			if (_addWI != null) {
				_addWI.sx(_rsCtxt , _doc) ;
			}
			if(B.j == null || B.j.m() == null) {
				return;
			}
			HOQ _currCache = B.j.m();
			if(_currCache.N() || _currCache.bkl == false) {
				return;
			}
			// The first cached entry is the caller's params, followed by each document.
			if(s.d() == 0) {
				s.Add(Hvs.b(_rsCtxt.O(), false));
			}
			s.Add(Hvs.b(_doc, false));
		}

		private int _execCounter = 0 ;
		private HaP _addWI = null ;
		public HQH(string _wd) : base(_wd) {
		}
	}
}
