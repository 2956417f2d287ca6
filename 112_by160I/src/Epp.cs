/*
 * Wraps an object held in field a: each member casts a to HH and forwards to one of its members,
 * returning the result unchanged. a starts null and nothing here assigns it, so it must hold an HH
 * before any call. A null a makes a call throw NullReferenceException, and an object of another
 * type throws InvalidCastException.
 */
using System.Web;
using EvdeFen.DotNetDA.Common;
using EvdeFen.DotNetDA.Providers.Predicates;

namespace by160I {
	internal class Epp {
		/// <summary>
		/// protected internal, so derived classes and code in the same assembly are the ones that
		/// set it.
		/// </summary>
		protected internal object a = null;

		protected internal Epp() { }
		/// <summary>
		/// The overloaded pairs f, Y and R forward to different HH members depending on their
		/// parameters, so callers select the target by argument list.
		/// </summary>
		public virtual int f() {
			 int count = ((HH)a).c();
			 return count;
		}

		public virtual string f(int index) {
			 string result = ((HH)a).W(index);
			 return result;
		}

		public virtual string P(int index) {
			 string result = ((HH)a).G(index);
			 return result;
		}

		public virtual string x(int index) {
			 string result = ((HH)a).l(index);
			 return result;
		}

		public virtual string H(int index) {
			 string result = ((HH)a).O(index);
			 return result;
		}

		public virtual int W() {
			 int count = ((HH)a).e();
			 return count;
		}

		public virtual string b(int index) {
			 string result = ((HH)a).Q(index);
			 return result;
		}

		public virtual string J(int index) {
			 string result = ((HH)a).k(index);
			 return result;
		}

		public virtual string U(int index) {
			 string result = ((HH)a).t(index);
			 return result;
		}

		public virtual string i(int index) {
			 string result = ((HH)a).H(index);
			 return result;
		}

		public virtual string k() {
			 string result = ((HH)a).n();
			 return result;
		}

		public virtual string Q() {
			 string result = ((HH)a).x();
			 return result;
		}

		public virtual string Y() {
			 string result = ((HH)a).H();
			 return result;
		}

		public virtual string c() {
			 string result = ((HH)a).k();
			 return result;
		}

		public virtual void R(string value) {
			 ((HH)a).Z(value);
		}

		/// <summary>
		/// Passes the text HasXPath= followed by path to uC, and converts the returned string
		/// through EWH.l with false as the second argument.
		/// </summary>
		public virtual bool v(string path) {
			 bool result = EWH.l(((HH)a).uC("HasXPath=" + path), false);
			 return result;
		}

		public virtual string S() {
			 string result = ((HH)a).J();
			 return result;
		}

		public virtual string R() {
			 string result = ((HH)a).i();
			 return result;
		}

		public virtual string e() {
			 string result = ((HH)a).d();
			 return result;
		}

		public virtual string Y(int index) {
			 string result = ((HH)a).d(index);
			 return result;
		}

		public virtual int P() {
			 int total = ((HH)a).b();
			 return total;
		}

		public virtual string l(int index) {
			 string result = ((HH)a).e(index);
			 return result;
		}

		public static string cjo = "/";
	}
}
