using System;

namespace BigQueryConnector {
	internal class NestedRecordMap {
		// related columns are grouped following a JSON-Pointer convention, and the parent object they form is the row
		// for example: ['a.b.c', 'a.b.d', 'x.y] should be grouped and nested appropriately within a row to form
		// [{ 'key': 'a', 'value': { 'key': 'b', 'value': { 'key': 'c', 'value' 'value-of-a.b.c' }, { 'key': 'd', 'value': 'value-of-a.b.d' }}}, { 'key': 'x', 'value': { 'key': 'y', 'value': 'value-of-x.y' }}]
		private NameMap<string, la> records = new NameMap<string, la>();

		private string GetRootKey(string name) {
			int index = name.IndexOf('.');
			string key;
			if (index == -1) {
				key = null;
			} else {
				key = StringHelper.m(name, 0, index);
			}
			return key;
		}

		private string GetPointer(string name) {
			int index = name.IndexOf('.');
			string pointer = "/json/" + StringHelper.m(name, index + 1).Replace(".", "/");
			return pointer;
		}

		public void FlushEntries() {
			foreach (string key in this.records.D()) {
				this.records.X(key).D();
			}
		}

		public bool HasNestedPath(string name) {
			bool nested = name.Contains(".");
			return nested;
		}

		public void AddValue(string name, string value) {
			string key = GetRootKey(name);
			if (!this.records.ContainsKey(key)) {
				this.records.X(key, new la());
				this.records.X(key).f(false);
			}
			this.records.X(key).t(GetPointer(name), value);
		}

		public void WriteJson(IndentBuilder output, bool first) {
			foreach (string key in this.records.D()) {
				if (!first)
					output.YH(",");
				output.YH("\"").YH(key).YH("\": ");
				output.YH(this.records.X(key).ToString());
				first = false;
			}
		}
	}
}
