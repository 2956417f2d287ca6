/*
 * Base for row readers. Subclasses supply row stepping with ss and the column count, name, value,
 * text and type name, while the base keeps the last error text, a read-all flag and named
 * parameters. sp returns false by default, so only an override such as pKK's offers further
 * readers.
 */
using MelmeTro;
using MelmeTro.Core;
namespace nortedex {
	internal abstract class pKT {
		private string lastError = null;
		protected bool isDirty = false;
		public abstract bool ss();
		public abstract int sV();
		public abstract string VG(int columnIndex);
		public abstract object VA(int columnIndex);
		public abstract string VI(int columnIndex);
		public abstract string VH(int columnIndex);
		public virtual bool sp() {
			bool next = false;
			return next;
		}
		/// <summary>
		/// By default this returns the flag that sY sets; pKn replaces both with the state of its
		/// live reader.
		/// </summary>
		public virtual bool sU() {
			bool value = hasReadAllData;
			return value;
		}
		public virtual void sY() {
			hasReadAllData = true;
		}
		public bool O() {
			bool value = isDirty;
			return value;
		}
		public virtual void b(string e) {
			lastError = e;
		}
		public virtual string sT() {
			string value = lastError;
			return value;
		}
		public int M() {
			int value = parametersName.b();
			return value;
		}
		public string S(int i) {
			string value = (string)parametersName.h(i);
			return value;
		}
		public object F(int i) {
			object value = parametersValue.h(i);
			return value;
		}
		/// <summary>
		/// Names and values go into two parallel lists, so S(i) and F(i) describe the same pair,
		/// and any added pair sets isDirty for O to report.
		/// </summary>
		public void l(string name, object value) {
			parametersName.Add(name);
			parametersValue.Add(value);
			isDirty = true;
		}
		protected internal bool hasReadAllData = false;
		protected prr parametersName = new prr();
		protected prr parametersValue = new prr();
	}
}
