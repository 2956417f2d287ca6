/*
 * Wraps a WCs parser. Calls are forwarded to it, and most setters and actions turn a WXX exception
 * into OhT. Parser callbacks are passed on to the OA sink when one is set. The indexed getters
 * read entries by index from the parser lists px, pn and pF and cast them to their entry types.
 * Dispose releases the parser once.
 */
using System;
using TG;
using MelmeTro;
using System.Runtime.CompilerServices;
namespace dwo240f
{
	internal class VuJ : VuD, System.IDisposable
	{
		public VuJ() : this((OA)null)
		{
		}

		public VuJ(OA lsink) : this(lsink, (object)null)
		{
		}

		WCs parser = null;
		OA sink = null;

		public VuJ(OA lsink, object ol)
		{
			sink = lsink;
			// A WXX thrown here is swallowed; if the WCs constructor itself throws, parser stays
			// null.
			try
			{
				// Callbacks go to ol when it is given, and otherwise to this instance.
				parser = new WCs(this, ol == null ? (object)this : ol);
				parser.pJ(true);
				parser.pO(true);
				parser.pg(true);
				parser.Wn("");
			}
			catch (WXX)
			{ }
		}

		public void Dispose()
		{
			// Setting parser to null makes a second Dispose do nothing.
			if (parser != null)
			{
				parser.Dispose();
				parser = null;
			}
		}

		/// <summary>
		/// Setters and actions wrap WXX in OhT, while the plain getters below pass exceptions
		/// through.
		/// </summary>
		public void y(bool v)
		{
			try
			{
				parser.pJ(v);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public int U()
		{
			// Index arguments to w and o must be in the range 0 to U() - 1 over the same px list;
			// i() and v() give the bounds for pn and pF.
			int count = parser.px().Count;
			return count;
		}

		public string w(int index)
		{
			string result = ((WCu)parser.px()[index]).gDu();
			return result;
		}

		public string o(int index)
		{
			string result = ((WCu)parser.px()[index]).gDM();
			return result;
		}

		public void l(bool v)
		{
			try
			{
				parser.pg(v);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public int i()
		{
			int count = parser.pn().Count;
			return count;
		}

		public string m(int index)
		{
			string result = ((WCq)parser.pn()[index]).F();
			return result;
		}

		public string Q(int index)
		{
			string result = ((WCq)parser.pn()[index]).j();
			return result;
		}

		public string S(int index)
		{
			string result = ((WCq)parser.pn()[index]).b();
			return result;
		}

		public string c(int index)
		{
			string result = ((WCq)parser.pn()[index]).a();
			return result;
		}

		public int v()
		{
			int count = parser.pF().Count;
			return count;
		}

		public string Iy(int index)
		{
			string result = ((WCM)parser.pF()[index]).v();
			return result;
		}

		public string II(int index)
		{
			string result = ((WCM)parser.pF()[index]).j();
			return result;
		}

		public string Ir(int index)
		{
			string result = ((WCM)parser.pF()[index]).H();
			return result;
		}

		public string Ik(int index)
		{
			string result = ((WCM)parser.pF()[index]).G();
			return result;
		}

		public string P()
		{
			string result = parser.pH();
			return result;
		}

		public string j()
		{
			string result = parser.pY();
			return result;
		}

		public string H()
		{
			string result = parser.pb();
			return result;
		}

		public string C()
		{
			string result = parser.pg();
			return result;
		}
		
		/// <summary>
		/// Sets the parser position through Wn; VuO and Vug use it to move to a matched XPath and
		/// later restore the earlier one.
		/// </summary>
		public void C(string value)
		{
			try
			{
				parser.Wn(value);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public string d()
		{
			string result = parser.pO();
			return result;
		}

		public string R()
		{
			string result = parser.pL();
			return result;
		}

		public string T()
		{
			string result = parser.pJ();
			return result;
		}

		public void U(char[] _buffer, int _start, int _length)
		{
			try
			{
				parser.n(_buffer, _start, _length);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public string Iw(string _option)
		{
			try
			{
				return parser.pF(_option);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public string IP(string _option)
		{
			try
			{
				return parser.Ir(_option);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void a()
		{
			try
			{
				parser.gDq();
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public bool T(string _value)
		{
			try
			{
				return parser.pu(_value);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void ID(string _filename)
		{
			try
			{
				parser.ggV(_filename);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void Io(string _filename)
		{
			try
			{
				parser.pV(_filename);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void IB(bool _value)
		{
			try
			{
				parser.pn(_value);
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		public void S()
		{
			try
			{
				parser.gDE();
			}
			catch (WXX e)
			{
				throw new OhT(e);
			}
		}

		/// <summary>
		/// Callbacks are virtual so subclasses such as VuO can override them; these base versions
		/// forward only when a sink exists and otherwise drop the event.
		/// </summary>
		public virtual void ff(string _value)
		{
			if (sink != null)
				sink.DO(_value);
		}

		public virtual void fI(string _value)
		{
			if (sink != null)
				sink.DA(_value);
		}

		public virtual void JJ(string _uri, string _lName, string _qName, bool _isEmpty)
		{
			if (sink != null)
				sink.A(_uri, _lName, _qName, _isEmpty);
		}

		public virtual void fY(string _value)
		{
			if (sink != null)
				sink.Dq(_value);
		}

		public virtual void q(int _count, string _value)
		{
			if (sink != null)
				sink.gC(_count, _value);
		}

		public virtual void LP(string _rootName, string[] _filenames)
		{
			if (sink != null)
				sink.gT(_rootName, _filenames);
		}

		public virtual void fX(string _value)
		{
			if (sink != null)
				sink.DE(_value);
		}

		public virtual void fh(string _value)
		{
			if (sink != null)
				sink.DL(_value);
		}

		public virtual void fZ(string _filename)
		{
			if (sink != null)
				sink.DM(_filename);
		}

		public virtual void LC(string _filename, string _props)
		{
			if (sink != null)
				sink.gf(_filename, _props);
		}

		public virtual void JV(string _uri, string _lName, string _qName, bool _isEmpty)
		{
			if (sink != null)
				sink.q(_uri, _lName, _qName, _isEmpty);
		}

		public virtual void LT(string _value, string _error)
		{
			if (sink != null)
				sink.gI(_value, _error);
		}
	}
}
