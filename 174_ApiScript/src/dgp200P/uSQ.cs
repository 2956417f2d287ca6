/*
 * Holds the state shared by command builders: the writer B, context l, handler T with its uNQ g,
 * and I, n and o, which are read back through nd, nz and FI. cr accepts only a single lTo
 * comparison between an _id field and a literal, on either side, and writes it under q. It uses
 * the literal directly when YF holds; otherwise it uses a bound parameter's value as text.
 */
using System;
using System.Data.Common;
namespace dgp200P
{
	internal abstract class uSQ : uuT
	{
		protected internal uuh B;
		protected internal readonly IE l;
		protected internal readonly uNQ g;
		protected internal readonly uha T;
		protected internal string R;
		protected internal lId X;
		protected internal int I = 0;
		protected internal int[] n;
		protected internal System.Exception[] o;
		protected internal uSQ(IE context, uha handler)
		{
			this.l = context;
			this.g = handler.G();
			this.T = handler;
		}
		protected internal void cr(lNM statement, lXQ parameters)
		{
			lTX condition = statement.UO();
			// Any other condition is rejected, and the same message is thrown below when neither
			// side pairs an _id field with a literal.
			bool flag = !(condition is lTo);
			if (flag)
			{
				throw uNS.u(null, "The query '{0}' is not supported.", new object[]
				{
					statement.ToString()
				});
			}
			lTo comparison = (lTo)statement.UO();
			lEN literal = null;
			lrh field = null;
			// For example, _id = 5 takes this branch and 5 = _id takes the else branch; both leave
			// field and literal set the same way.
			flag = (comparison.i() is lrh && NJ.wP("_id", comparison.t()) && comparison.u() is lEN);
			if (flag)
			{
				field = (lrh)comparison.i();
				literal = (lEN)comparison.u();
			}
			else
			{
				flag = (comparison.u() is lrh && NJ.wP("_id", comparison.x()) && comparison.i() is lEN);
				if (!flag)
				{
					throw uNS.u(null, "The query '{0}' is not supported.", new object[]
					{
						statement.ToString()
					});
				}
				field = (lrh)comparison.u();
				literal = (lEN)comparison.i();
			}
			this.B.D("q", 3);
			int dataType = uIa.e(this.l, this.R, statement.UV().v(), "_id", field.q().L().o());
			flag = literal.YF();
			if (flag)
			{
				uIa.H("_id", lhz.cFA, literal, dataType, this.B);
			}
			else
			{
				// When YF is false, the value starts as lEh.f(). It is replaced by the parameter's
				// string only when WN.C finds a parameter whose s() is non-null; otherwise lEh.f()
				// is written.
				lEh value = lEh.f();
				flag = (parameters != null);
				if (flag)
				{
					lXf parameter = WN.C(parameters, literal.i());
					flag = (parameter != null && parameter.s() != null);
					if (flag)
					{
						value = new lEh(lET.cHc, parameter.s().ToString());
					}
				}
				uIa.W("_id", value, dataType, false, this.B);
			}
			this.B.a();
		}
		/// <summary>
		/// Every call throws a plain Exception carrying only message; code is dropped.
		/// </summary>
		public void cn(int code, string message)
		{
			throw new System.Exception(message);
		}
		public int nz(int b)
		{
			return this.n[b];
		}
		public System.Exception FI(int index)
		{
			return this.o[index];
		}
		public int nd()
		{
			return this.I;
		}
		public void nQ()
		{
			this.I = 0;
			this.B = null;
		}
	}
}
