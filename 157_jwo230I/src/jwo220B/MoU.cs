/*
 * Collects prompt values taken from a query's WHERE clause and renders them for the request. Each
 * set call stores a rendered value per column in _path2value and pushes a raw name/value pair onto
 * _nonPathParams. appendPromptFilter later enforces required prompts and writes the stored values,
 * plus any filter alias, as a parenthesised list. A column may get a value only once per instance.
 */
using System;
using EvdeFen.ODBCm.Base;

namespace jwo220B
{
	internal sealed class MoU
	{
		private IJ _colCollection;
		/// <summary>
		/// Column name, normalised through _colCollection.m, mapped to the text written in the
		/// filter.
		/// </summary>
		private JSY<String,String> _path2value = new JSY<string, string>();
		/// <summary>
		/// Alternating name and raw value entries; a list prompt contributes only its first value.
		/// </summary>
		private qCC<String> _nonPathParams = new qCC<String>();

		////////////////////////////////////////////////////////////////////
		// Constructors
		////////////////////////////////////////////////////////////////////
		public MoU(IJ metadata) {
			_colCollection = metadata;
		}

		////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////
		public bool isPrompt(String name) {
			bool ret = ((bG<qIC>)_colCollection).L(name) && !tx.hB(_colCollection.Jh(name, "RESTPromptName"));
			return ret;
		}

		public bool isMultipleIdPrompt(String name) {
			bool ret = ((bG<qIC>)_colCollection).L(name) && tx.YN(_colCollection.Jh(name, "RESTPromptType"), "multipleid");
			return ret;
		}

		public void appendPromptFilter(JEM sb) {
			String filterAlias = null;
			for (int j =0;j<_colCollection.T();++j) {
				// The alias comes from the first column whose WQLFilterAlias is non-null.
				if (filterAlias == null) filterAlias = _colCollection.Jh(j, "WQLFilterAlias");
				// Any column not marked optional must already have a value, or the query is
				// rejected.
				bool optional = tx.YG(_colCollection.Jh(j,"RESTPromptOptional"),true);
				if (optional) continue;

				String promptName = _colCollection.v(j);
				if (!_path2value.ContainsKey(promptName)) throw MfS.s("AttributeBuilder", "Prompt [{0}] is required, but no valid value was found in the query.", new object[]{promptName});
			}
			// The output looks like "(dataSourceFilter=alias,promptName=value)"; with neither
			// alias nor values, nothing is written.
			if (filterAlias == null && _path2value.PC() == 0) return;

			int cnt = 0;
			sb.NY("(");
			if (filterAlias != null) {
				cnt++;
				sb.NY("dataSourceFilter=").NY(filterAlias);
			}

			foreach (String p in tx.YA<String,String>(_path2value, true)) {
				if (cnt > 0) {
					sb.NY(",");
				}
				cnt++;
				String v = _path2value.e(p);
				String n = _colCollection.Jh(p, "RESTPromptName");
				sb.NY(n).NY("=").NY(v);
			}
			if (cnt > 0) {
				sb.NY(")");
			}
		}

		public void setPromptValue(String name, String value) {
			name = _colCollection.m(name);
			if (_path2value.ContainsKey(name)) throw MfS.s("AttributeBuilder", "Prompt [{0}] has already been given a value in this query.", new object[]{name});
			String type = _colCollection.Jh(name, "RESTPromptType");
			// A blank value records nothing, so a required prompt given only blanks still fails in
			// appendPromptFilter.
			if (tx.hB(value)) return;
			_nonPathParams.Add(name);
			// ID prompts keep the raw value; other types go through MoK.constructColumnLiteral, so
			// strings come out quoted and escaped.
			if (tx.YN(type, "singleid") || tx.YN(type, "multipleid")) {
				//this is an id value, add it as such without encoding quotes
				_nonPathParams.Add(value);
			} else {
				_nonPathParams.Add(value);
				value = MoK.constructColumnLiteral(value, _colCollection.s(name));
			}
			_path2value.A(name, value);
		}

		public void setPromptValues(String name, qPD val) {
			name = _colCollection.m(name);
			if (_path2value.ContainsKey(name)) throw MfS.s("AttributeBuilder", "Prompt [{0}] has already been given a value in this query.", new object[]{name});
			String type = _colCollection.Jh(name, "RESTPromptType");
			if (!tx.YN(type, "multipleid")) throw MfS.s("AttributeBuilder", "Prompt values can only be used with = and must not be inside an OR.");
			int i = 0;
			JEM valueBuilder = new JEM();
			foreach (qfo operand in val.R()) {
				qNo prompt = operand.rK();
				// Skips operands with no prompt value, with F() equal to (qNP)1, or with blank
				// text. Values containing a comma are rejected because values are joined with
				// commas.
				if (prompt == null || prompt.F() == (qNP)1) continue;
				String value = prompt.X("");
				if (tx.hB(value)) continue;
				if (value.Contains(",")) throw MfS.s("", "Prompt [{0}] requires an ID value, but [{1}] is not a valid Workday ID.", new object[]{name,value});
				if (i == 0) {
					_nonPathParams.Add(name);
					_nonPathParams.Add(value);
				} else {
					valueBuilder.NY(",");
				}
				valueBuilder.NY(value);
				i++;
			}
			if (i == 0) throw MfS.s("", "Could not find any valid ID values in prompt [{0}] list.", new object[]{name});

			String valueOut;
			// One value is written bare and several go in parentheses: A and B give "(A,B)".
			if (i == 1) {
				valueOut = valueBuilder.ToString();
			} else {
				valueOut = "(" + valueBuilder.ToString() + ")";
			}
			_path2value.A(name, valueOut);
		}

		public qCC<String> buildPromptPathParams() {
			// Returns the live list, not a copy.
			qCC<String> ret = _nonPathParams;
			return ret;
		}
	}
}
