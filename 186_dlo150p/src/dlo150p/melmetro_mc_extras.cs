/*
 * Provides virtual items that act as Cat but take their values from the running request and
 * context instead of a stored attribute set. Cak turns the Cat API into a single-value model:
 * reads go through Ol and writes through Ob. By default both throw a CodedException naming the
 * item from M, while list-based reads and writes wrap them and swallow failures. Caw exposes HTTP
 * headers, Cam a fixed set of node and application values, and Cal cookies. Each overrides Ol, OO
 * and Ob, and Rf returns a fresh instance that carries the pattern instead of copying data.
 */
using System;
namespace dlo150p {
	internal class Cak : Cat {
		/// <summary>
		/// This is the item name shown in every "not supported" message; subclasses overwrite it in
		/// their constructors.
		/// </summary>
		public string M = "_dyntemp";
		public Cak() {
		}
		public override void Rz(Cat source, bool withChildren) {
			throw new CodedException("rsb:item", "CopyFrom operation is not supported by " + M);
		}
		/// <summary>
		/// Only position 1 is valid, and it is answered by Ol, so in subclasses the value comes
		/// from the live source.
		/// </summary>
		public override string VU(string name, bool inherit, int position) {
			bool flag=position == 1;
			 {if(flag){
				return Ol(name, inherit);
				} else {throw new CodedException("rsb:item", "Invalid index, there is only a single value for " + "the attribute " + name + " in item " + M);
			}}
		}
		/// <summary>
		/// The count is 1 when Ol returns a value and 0 when it returns null; unlike OV, exceptions
		/// from Ol propagate here.
		/// </summary>
		public override int Od(string name, bool inherit) {
			int count = 1;
			bool flag=Ol(name, inherit) == null;
			 {if(flag){
				count = 0;
			}}return count;
		}
		public override string Ol(string name, bool inherit) {
			throw new CodedException("rsb:item", "getAttr operation is not supported by " + M);
		}
		/// <summary>
		/// Wraps Ol's value in a one-element list. Null or any exception gives null, so inherited
		/// lookups just move on.
		/// </summary>
		public override ObjectList OV(string name, bool inherit) {
			ObjectList values = new ObjectList();
			string value = null;
			try{
				value = Ol(name, inherit);
				} catch (System.Exception) {
			}
			bool flag=value != null;
			if(flag){
				values.Add(value);
				} else {values = null;
			}
			ObjectList result;
			result = values;
			return result;
		}
		/// <summary>
		/// Only the first value is written, and failures from Ob are silently dropped.
		/// </summary>
		public override void Oj(string name, ObjectList values) {
			bool flag=values != null && values.t() > 0;
			if(flag){
				try {
					Ob(name, (string)values.u(0));
					} catch (System.Exception) {
				}
			}
		}
		public override void Oj(string name, string value) {
			try {
				Ob(name, value);
				} catch (System.Exception) {
			}
		}
		public override ObjectList OO(string pattern, bool inherit) {
			ObjectList result = new ObjectList();
			return result;
		}
		public override void OM(string name, string value) {
		}
		public override void OE(string name, string value) {
		}
		public override bool OG(string name, string value) {
			bool done;
			try {
				Ob(name, value);
				done = true;
				} catch (System.Exception) {
				done = false;
			}
			return done;
		}
		public override void Ob(string name, string value) {
			throw new CodedException("rsb:item", "setAttr operation is not supported by " + M);
		}
		public override void Rk(string name, string value) {
			throw new CodedException("rsb:item", "AppendAttr operation is not supported by " + M);
		}
		public override string jH(string name) {
			string result = null;
			return result;
		}
		public override void jT(string pattern) {
			throw new CodedException("rsb:item", "ClearAttr operation is not supported by " + M);
		}
		public override CyB jO() {
			CyB result = new CyB();
			return result;
		}
	}
	internal sealed class Caw : Cak {
		public string V = "*";
		private ChJ context = null;
		private CJB request = null;
		public Caw(ChJ ctx) {
			context = ctx;
			M = "_httpheaders";
			// The request is captured once at construction, and a copy made by Rf fetches it
			// again.
			request = Cmv.I();
		}
		/// <summary>
		/// The copy shares the context and keeps pattern in V, which OO then applies as a second
		/// filter.
		/// </summary>
		public override Cat Rf(string pattern, bool inherit) {
			Caw copy = new Caw(context);
			copy.V = pattern;
			Cat result = copy;
			return result;
		}
		public override string Ol(string name, bool inherit) {
			bool flag=request != null;
			string result;
			if(flag){
				result = request.w().E(name);
				} else {result = null;
			}
			return result;
		}
		/// <summary>
		/// A header name is listed only when Cre.c matches it against both the requested pattern
		/// and V; with no request the list is empty.
		/// </summary>
		public override ObjectList OO(string pattern, bool inherit) {
			bool flag=pattern == null;
			if(flag){
				pattern = "*";
			}
			ObjectList names = new ObjectList();
			flag=request != null;
			if(flag){
				string[] headers = request.w().x();
				for(int index = 0 ; index < headers.Length ; index++){
					string header = headers[index];
					bool match=Cre.c(header, pattern)&& Cre.c(header, V);
					if(match){
						names.Add(header);
					}
				}
			}
			ObjectList result;
			result = names;
			return result;
		}
		/// <summary>
		/// A Content-Type header also updates the context's L, even when there is no request; the
		/// header is then set through request.D().
		/// </summary>
		public override void Ob(string name, string value) {
			bool flag=!name.ToLower().Equals("content-type");
			if(!flag){
				context.bxw.L = value;
			}
			flag=request != null;
			if(flag){
				request.D().s(name, value);
			}
		}
	}
	internal sealed class Cam : Cak {
		public string G = "*";
		/// <summary>
		/// These are the fixed names that OO hands out. The list itself is returned, so a caller
		/// that changes it changes this item's name set.
		/// </summary>
		internal ObjectList p = new ObjectList();
		private ChJ context = null;
		public Cam(ChJ ctx) {
			M = "_about";
			context = ctx;
			p.Add("nodeid");
			p.Add("ec2nodeid");
			p.Add("ec2instanceid");
			p.Add("sno");
			p.Add("approot");
			p.Add("appbin");
			p.Add("env");
		}
		public override Cat Rf(string pattern, bool inherit) {
			Cam copy = new Cam(context);
			copy.G = pattern;
			Cat result = copy;
			return result;
		}
		/// <summary>
		/// Each known name maps to a context or static value, with null mapped to an empty string;
		/// any other name returns null.
		/// </summary>
		public override string Ol(string name, bool inherit) {
			bool flag=Cuo.S(name, "nodeid");
			string result;
			if(flag){
				result = kk.S() == null ? "" : kk.S();
				} else {flag=Cuo.S(name, "sno");
				if(flag){
					result = context.bxw.N == null ? "" : context.bxw.N;
					} else {flag=Cuo.S(name, "approot");
					if(flag){
						result = context.bxw.O == null ? "" : context.bxw.O;
						} else {flag=Cuo.S(name, "appbin");
						if(flag){
							result = context.bxw.D == null ? "" : context.bxw.D;
							} else {flag=Cuo.S(name, "env");
							if(flag){
								result = Cme.crm == null ? "" : Cme.crm;
								} else {result = null;
							}
						}
					}
				}
			}
			return result;
		}
		public override ObjectList OO(string pattern, bool inherit) {
			bool flag=pattern == null;
			if(flag){
				pattern = "*";
			}
			ObjectList result=p;
			return result;
		}
		/// <summary>
		/// Writes are accepted and ignored here, instead of throwing as in Cak.
		/// </summary>
		public override void Ob(string name, string value) {
		}
	}
	internal sealed class Cal : Cak {
		public string x = "*";
		private CJB request = null;
		private ChJ context = null;
		public Cal(ChJ ctx) {
			M = "_cookies";
			request = Cmv.I();
			context = ctx;
		}
		public override Cat Rf(string pattern, bool inherit) {
			Cal copy = new Cal(context);
			copy.x = pattern;
			Cat result = copy;
			return result;
		}
		/// <summary>
		/// A name with a prefix before ':' yields an empty string. An unprefixed name yields the
		/// cookie's value, or an empty string when the cookie is absent, so Od counts 1 for any
		/// name.
		/// </summary>
		public override string Ol(string name, bool inherit) {
			string prefix = "";
			string cookieName = name;
			string value = "";
			int colon = name.IndexOf(':');
			bool flag=colon != -1;
			if(flag){
				prefix = Cuo.t(name, 0, colon).ToLower();
				cookieName = Cuo.c(name, colon + 1);
			}
			flag=prefix.Length > 0;
			if(!flag){
				flag=request.w().i(cookieName) != null;
				if(flag){
					value = request.w().i(cookieName);
				}
			}
			string result;
			result = value;
			return result;
		}
		/// <summary>
		/// No cookie names are listed, so pattern searches see nothing even though single names
		/// resolve.
		/// </summary>
		public override ObjectList OO(string pattern, bool inherit) {
			bool flag=pattern == null;
			if(flag){
				pattern = "*";
			}
			ObjectList names = new ObjectList();
			ObjectList result;
			result = names;
			return result;
		}
		public override void Ob(string name, string value) {
			string prefix = "";
			string cookieName = name;
			int colon = name.IndexOf(':');
			bool flag=colon != -1;
			if(flag){
				prefix = Cuo.t(name, 0, colon).ToLower();
				cookieName = Cuo.c(name, colon + 1);
			}
		}
	}
}
