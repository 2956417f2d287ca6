using System;

namespace soltabex {
	internal sealed class HQT : HQQ {

		/// <summary>
		/// The name, type and creation params are all ignored.
		/// </summary>
		public void eR(string _name, string _type, string _creParams) {
			/**
			 * We ignore the creation params for now.
			 */
		}
		/**
		 * The execution engine parent to deal with.
		 */
		private HQv _runner;
		private NT aryColDef;

		/// <summary>
		/// The column definitions are looked up with the upper-cased name. Only when they give no
		/// type does the lookup fall back to the runner with _runLevel. The returned HQR carries
		/// only B.
		/// </summary>
		public HQR hK(string _name , int _runLevel) {
			if (aryColDef != null) {
				System.Type _type = aryColDef.xQ(_name.ToUpper()) ;
				if (_type != (System.Type) null) {
					return new HQR() { B = _type } ;
				}
			}
			return _runner.hJ(_name, _runLevel);
		}
		public HQT(HQv _runner , NT _colDef) {
			this._runner = _runner;
			aryColDef = _colDef ;
		}
	}
}
