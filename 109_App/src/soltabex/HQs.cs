using System;

namespace soltabex {
	internal class HQs : HOd, HaP {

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
		public virtual void sK(HLC _rsCtxt , bool _isIncDo) {
			HOO _prevScriptCtx = null;
			HOO _prevToken = null;
			_returnHash = _rsCtxt.C() ;
			_passedDoc = _rsCtxt.b();
			_passedPath = _rsCtxt.r() ;
			_passedParams = _rsCtxt.O() ;
			_child = _rsCtxt ;
			_childRun = false ;

			/**
			 * This will change both after parsing the resource.
			 */
			_child.n.E.m(B.j);
			// Only an include passes the script context and token down, and copies them back
			// afterwards.
			if(_isIncDo == true) {
				_prevScriptCtx = _rsCtxt.S;
				_prevToken = _rsCtxt.lf() ;
			}
			HLC _newContext = _child.g(this , _prevScriptCtx , _prevToken) ;
			_newContext.n = _child.n ;
			_newContext.bnw.O("_meta" , _passedParams) ;
			/**
			 * Set catch parameters , if any.
			 */
			int _idx = 0;
			// The loop bound reads _newContext.n and the body reads _child.n. Both refer to the
			// same object because of the assignment above.
			while(_idx < _newContext.n.i.d()) {
				string _ece = (string)_child.n.i.j(_idx) ;
				if(_child.bnw.f(_ece) != null) {
					_newContext.bnw.O(_ece , _child.bnw.f(_ece)) ;
				}
				_idx++ ;
			}
			_newContext.q();
			_newContext.wK(_passedParams) ;
			if(_parts[1] != null) {
				_newContext.n.H = _parts[1];
			}
			// f (the params parsed from the path) is added to _input first, then the caller's
			// document.
			Hvs _input = _newContext.ww("_input");
			_input.Ah(f);
			_input.Ah(_passedDoc);
			_newContext.E();
			_newContext.bny = _rsCtxt.bny;
			// Rows are reset for each run and handed to the cache only if at least one was
			// collected.
			s = new HTG();
			try {
				B.H(_newContext);
				if(s != null && s.d() > 0) {
					B.j.m().U(_rsCtxt , s) ;
				}
			} finally {
				// _childRun is set by sx, so the caller's context is reset only after at least one
				// row has passed through.
				if(_childRun == true) {
					_child.q();
				}
				_child.n.E.Y();
				if(_isIncDo == true) {
					_rsCtxt.S = _newContext.S;
					_rsCtxt.wR(_newContext.lf()) ;
				}
			}
		}
		/// <summary>
		/// Forwards each child output document to the caller's path. When caching is active, s[0]
		/// holds the passed params and each document follows it. For example, 3 documents give 4
		/// entries.
		/// </summary>
		public virtual void sx(HLC _rsCtxt , Hvs _doc)
		{
			// Cleared before and after forwarding, so no values carry over into the next document.
			_returnHash.Ax(null);
			_returnHash.sc(_doc, false);
			Hvs _inDoc = _rsCtxt.j();
			Hvs _passedDoc = _rsCtxt.O();
			// Reference comparison: the passed params are merged only when they are a different
			// object.
			if(_inDoc != _passedDoc) {
				_inDoc.Ah(_passedDoc);
			}
			_child.wK(_inDoc) ;
			_childRun = true ;
			_passedPath.sx(_child , _returnHash) ;
			_returnHash.Ax(null);
			if(B.j == null || B.j.m() == null) {
				return;
			}
			HOQ _currCache = B.j.m();
			if(_currCache.N() || _currCache.bkl == false) {
				return;
			}
			if(s.d() == 0) {
				s.Add(Hvs.b(_passedParams, false));
			} 
			s.Add(Hvs.b(_doc, false));
		}
		public HLi Mc(HLC _rsCtxt) {
			HLi _metadata = B.j.g();
			return _metadata;
		}
		protected internal HvN B;
		private string[] _parts = new string[2];
		private HaP _passedPath = null;
		/**
		 * The scriptctx of the action to invoke.
		 */
		private HLC _child = null;
		private Hvs _passedDoc = null;
		private Hvs _passedParams = null;
		private Hvs _returnHash = null;
		private bool _childRun = false;
		/**
		 * The results of the execution of the statements.
		 */
		protected internal HTG s = new HTG();
		private string _location = "";
		protected internal Hvs f = new Hvs();
		public HQs(string _wd) {
			/**
			 * Parse the _wd so that _cmd-part goes in 0, and
			 * param goes in 1.
			 */
			bool _isResource = false;
			if(_wd.StartsWith("resource://") == true) {
				_location = Hex.X(_wd , "resource://".Length);
				_isResource = true;
			} else if(_wd.StartsWith("jar://") == true) {
				_location = Hex.X(_wd , "jar://".Length);
				_isResource = true;
			} else {
				_location = _wd;
			}
			// _parts[0] receives the command part and _parts[1] the parameter part.
			Hdi.g(_location, f, _parts);
			if(_isResource == false) {
				B = new HvN(_parts[0]);
				B.T() ;
			} else {
				B = new HvN(null);
				B.S(null, _parts[0], Hdi.a(_parts[0]), null, null);
			}
		}
		/// <summary>
		/// Only f is rebuilt here. _parts and B keep the values from the constructor.
		/// </summary>
		public void Mn(string _params) {
			f = new Hvs();
			Hdi.g(_location + _params, f, null);
		}
	}
}
