using System;

namespace soltabex {
	internal sealed class HLz : HOd {

		/// <summary>
		/// Resolves _const on the first call and builds the metadata once. Later calls return the
		/// cached object.
		/// </summary>
		public HLi Mc(HLC _rsCtxt)
		{
			if(_const == null) {
				_const = _rsCtxt.wM(_cmd);
			}
			if(_metadata == null) {
				_metadata = new HLi(_name);
				string _metaCmd = _const.sy() ;
				if(_metaCmd != null) {
					_metadata.f(_metaCmd) ;
				}
			}
			return _metadata;
		}
		/// <summary>
		/// These params are appended to _cmds when sK parses them.
		/// </summary>
		public void Mn(string _params) {
			_callParams = _params;
		}
		/**
		 * Wrapper around d(Ga, HLC).
		 *
		 * @param _rsCtxt The runtime context.
		 * @param _isIncDo If called by include
		 * @throws RSBException.
		 */
		public void sK(HLC _rsCtxt , bool _isIncDo) {
				/**
				 * Pass down the operation attributes (all, count, first, page etc).
				 * These params do not apply to nested op calls, that is, a <rsb:call/>
				 * will be immune to these attribtues in the parent <rsb:call/> (if there).
				 */
				_runtimeAttrs = new Hvs();
				/**
				 * Check for the 'constant' command & local params for the command.
				 */
				if(_const == null) {
					_const = _rsCtxt.wM(_cmd);
				}
				if(_cmds.Length > 0) {
					Hdi.g(_cmds + _callParams, _runtimeAttrs, null);
				}
				d(_const, _rsCtxt);
		}
		/// <summary>
		/// When HLj.k already knows a catch index for _const, the stored catch entries are copied
		/// into _eec and xA is not run. Otherwise _const binds _eec directly.
		/// </summary>
		private void BindConst(Ga _const, HOj _eec) {
			/**
			 * If there is already a parameterized _const, avoid doing it again...
			 */
			int _catchIdx = HLj.k(_const);
			if(_catchIdx != -1) {
				HLM _anotherOut = new HLM(((HLM)_eec.xZ()).b().sB("*", true));
				/**
				 * Associate the catch1/catch2 on the already parameterized _const
				 */
				HLj.k(_anotherOut , _catchIdx);
				HLu[] _exCatches = HLj.l(_catchIdx) ;
				/**
				 * Add these if the command is called with the same.
				 */
				for(int _i = 0; _i < _exCatches.Length; _i++) {
					// Each stored catch is copied into a fresh slot from MG, and Ms commits it.
					HLu _curCatch = _eec.MG();
					_curCatch.CopyFrom(_exCatches[_i]);
					_eec.Ms();
				}
				return;
			} else {
				/**
				 * The _const may not be a RSBConnectors, so first check that.
				 */
				_const.xA(_eec);
			}
		}

		public void d(Ga _const, HLC _rsCtxt) {
			if(_metadata == null) {
				_metadata = new HLi(_name);
				string _metaCmd = _const.sy() ;
				if(_metaCmd != null) {
					_metadata.f(_metaCmd) ;
				}
			}
			// An "info" request only describes the metadata and executes nothing.
			if(_rsCtxt.n.p != null && _rsCtxt.n.p.Equals("info")) {
				_metadata.l(_rsCtxt) ;
				return;
			}
			_runtimeAttrs.Ah(_rsCtxt.b());
			Hvs _allDoc = _metadata.S(_runtimeAttrs , _rsCtxt);
			if(_metadata.I == false) {
				_allDoc.Ah(_runtimeAttrs);
			}
			HLM _inParams = new HLM(_allDoc);
			HLM _catchParams = new HLM(_rsCtxt.C());
			HLM _allParams = new HLM(_rsCtxt.O());
			Hvs _previousParams = _rsCtxt.O();
			string _prefixName = _metadata.a();
			// A non-empty prefix places the catch params under that name.
			if(!Hdi.N(_prefixName)) {
				/**
				 * Set the params under rsb:all in case _prefixName is not null
				 */
				_catchParams.b(_prefixName);
			}
			try {
				// _path is visible only while the command runs. The finally block clears it even
				// when binding throws.
				_previousParams.he("_path", (string)_rsCtxt.h.f());
				HOj _eec = new HOj(_rsCtxt , _inParams , _catchParams , _allParams , _rsCtxt.r());
				BindConst(_const , _eec) ;

			} catch(System.Exception _anErr) {
				// HOM and HOy pass through unchanged. An HOu with an empty v() is rethrown tagged
				// with this command's source. Any other exception becomes an HOu carrying its
				// message and stack trace.
				if(_anErr is HOM) {
					throw (HOM) _anErr;
				} else if(_anErr is HOy) {
					throw (HOy) _anErr;
				} else if(_anErr is HOu) {
					if(((HOu)_anErr).v() == null || ((HOu)_anErr).v().Length == 0) {
						throw new HOu(Hdi.r(_cmd) , ((HOu)_anErr).p() , ((HOu)_anErr).E());
					}
					throw (HOu) _anErr;
				} else {
					throw new HOu(Hdi.r(_cmd) , _anErr.Message , _anErr.StackTrace);
				}
			} finally {
				_previousParams.he("_path" , (HTG)null);
			}
		}

		/**
		* All these will allow a DU to be passed to this command.
		*/
		private string _cmds = "";
		/**
		 * The object to exec.
		 */
		private Ga _const;
		/**
		 * The name of the object to exec.
		 */
		private string _cmd;
		private string _name;


		private string _callParams = "" ;
		private Hvs _runtimeAttrs = new Hvs();
		private HLi _metadata = null;
		/// <summary>
		/// The command name is parsed into _mne[0], and the remaining attributes go into
		/// _runtimeAttrs.
		/// </summary>
		public HLz(string _cmds) {
			this._cmds = _cmds;
			string[] _mne = new string[1];
			Hdi.g(_cmds, _runtimeAttrs, _mne);
			_cmd = _mne[0];
			this._name = _cmd;
		}
		/// <summary>
		/// With a ready Ga, _cmds stays empty and the metadata is named "RSBOperation".
		/// </summary>
		public HLz(Ga _const) {
			this._const = _const;
			_cmd = Hdi.X(_const);
			this._name = "RSBOperation";
		}
	}
}
