/*
 * Writes query results as JSON-like text into boq. MP opens the output with the context's n.w text
 * followed by ({"data":[. Each sx call then appends one bracketed array of quoted values per
 * document. MQ closes the data with arrays of column names and column types and then ]}). The
 * column list in _projection is fixed by LoadProjection during MP, or grows during sx when a '*'
 * column was declared. sM wraps an error body in the same prefix and parentheses.
 */
using System;

namespace soltabex
{
	/// <summary>
	/// Summary description for RSBTabularJSONBasic.
	/// </summary>
	internal sealed class HLF : HLN , HaC , HaP
	{
		public override void sx(HLC _rsCtxt , Hvs _doc)
		{
			HTG _items;
			int _idx;
			// _first places a comma before every row except the first, so rows come out as
			// [..],[..].
			if(_first == false) {
				boq.AL(",") ;
			}
			boq.AL("[") ;
			// With a '*' column, names from each document's su list join the projection the first
			// time they are seen. Later rows can therefore carry more values than earlier ones,
			// and the names MQ writes cover every row seen.
			if(_starProjection == true) {
				_items = _doc.su(null , false);
				_idx = 0;
				while(_idx < _items.d()) {
					if(_projection.Contains(_items.j(_idx)) == false) {
						_projection.Add(_items.j(_idx)) ;
					}
					_idx++ ;
				}
			}
			_idx = 0;
			while(_idx < _projection.d()) {
				if(_idx > 0) {
					boq.AL(",") ;
				} 
				boq.AL("\"") ;
				// Values follow the projection order; each is read from _doc.b for that column
				// name and passed through v before quoting.
				boq.AL(v(_doc.b(((string)_projection.j(_idx))))) ;
				boq.AL("\"") ;
				_idx++ ;
			}
			boq.AL("]") ;
			_first = false;
			E(_rsCtxt) ;
		}
		public override void MP(HLC _rsCtxt)
		{
			HOi _script;
			string _opName;
			// c is taken from the context only on the first call and kept afterwards;
			// LoadProjection reads c.Mx(), so c must be set before it runs.
			if(c == null) {
				c = _rsCtxt.j();
			}
			// The inner command comes from n.E.f() when n.E is not empty, otherwise from n.Y
			// looked up by the '_opname' value of c. If neither yields one, _innerCmd stays null
			// and LoadProjection adds no columns.
			if(_rsCtxt.n.E.v() > 0) {
				_script = (HOi)_rsCtxt.n.E.f();
				if(_script != null) {
					_innerCmd = _script.g();
				}
			} else {
				_opName = c.sy("_opname", false);
				if(_opName != null) {
					_innerCmd = (HLi)_rsCtxt.n.Y.f(_opName);
				}
			}
			LoadProjection();
			boq.AL(_rsCtxt.n.w) ;
			boq.AL("({\"data\":[") ;
		}
		public override void MQ(HLC _rsCtxt)
		{
			int _i;
			string _dataType, _name;
			boq.AL("],") ;
			boq.AL("\"columnnames\":[") ;
			_i = 0;
			while(_i < _projection.d()) {
				if(_i > 0) {
					boq.AL(",") ;
				} 
				boq.AL("\"") ;
				boq.AL(v(_projection.j(_i).ToString())) ;
				boq.AL("\"") ;
				_i++ ;
			}
			boq.AL("],\"columntypes\":[") ;
			_i = 0;
			while(_i < _projection.d()) {
				if(_i > 0) {
					boq.AL(",") ;
				}
				// Columns without an entry in _typesMap are reported as "string".
				_dataType = "string" ;
				_name = ((string)_projection.j(_i)) ;
				if(_typesMap.ContainsKey(_name) == true) {
					_dataType = ((string)_typesMap.f(_name)) ;
				}
				boq.AL("\"") ;
				boq.AL(v(_dataType)) ;
				boq.AL("\"") ;
				_i++ ;
			}
			boq.AL("]})") ;
			E(_rsCtxt) ;
		}
		public override void sM(HLC _rsCtxt , HOu _anErr)
		{
			boq.AL(_rsCtxt.n.w) ;
			boq.AL("(") ;
			base.sM(_rsCtxt , _anErr) ;
			boq.AL(")") ;
			E(_rsCtxt) ;
		}
		private void LoadProjection()
		{
			HTG _usingElements;
			int _idx;
			Hde _colElement;
			string _colName;
			Hvs _aDoc;
			HTG _propNames;
			string _propName, _colName2;
			if(_innerCmd == null) {
				return;
			}
			_usingElements = new HTG();
			// Column elements come from bnk when it has any, else from Y. Names are lowercased,
			// '*' only switches on star projection, and a non-empty d is kept as the column's
			// type.
			if(_innerCmd.bnk != null && _innerCmd.bnk.d() > 0) {
				_usingElements = _innerCmd.bnk;
			} else if(_innerCmd.Y != null) {
				_usingElements = _innerCmd.Y;
			}
			_idx = 0;
			while(_idx < _usingElements.d()) {
				_colElement = (Hde)_usingElements.j(_idx);
				_colName = _colElement.n.ToLower();
				if(_colName.Equals("*")) {
					_starProjection = true;
				} else {
					_projection.Add(_colName) ;
					if(_colElement.d != null && _colElement.d.Length > 0) {
						_typesMap.O(_colName , _colElement.d);
					}
				}
				_idx++ ;
			}
			// When the first document in c.Mx() has names matching "prov:*@type", they replace the
			// whole column list; each name is cut by Hex.C from position 5, the length of "prov:".
			// Types already set by the column elements are kept, and other names take the
			// document's value for that name.
			if(c.Mx().d() > 0) {
				_aDoc = (Hvs)c.Mx().X(0);
				_propNames = _aDoc.p("prov:*@type");
				if(_propNames.d() > 0) {
					_projection.Clear() ;
					_idx = 0;
					while(_idx < _propNames.d()) {
						_propName = ((string)_propNames.X(_idx)) ;
						_colName2 = Hex.C(_propName, 5, (_propName.Length - 5));
						_projection.Add(_colName2) ;
						if(_typesMap.ContainsKey(_colName2) == false) {
							_typesMap.O(_colName2 , _aDoc.b(_propName));
						}
						_idx++ ;
					}
				}
			}
		}
		public Hvs c = null;
		/**
		 * The cmd used with the first input doc.
		 */
		private HLi _innerCmd = null;
		private bool _starProjection = false;
		private HTG _projection = new HTG();
		private HTz _typesMap = new HTz();
		private bool _first = true;
	}
}
