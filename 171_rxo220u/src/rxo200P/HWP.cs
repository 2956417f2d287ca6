/*
 * Adapts inherited HWT steps into name-keyed calls. Every method except A(String) passes the name
 * to base.l before its inherited step, and both l overloads first replace Y()'s contents with one
 * freshly filled Hee.
 */
using System;
using ns20;
using rxo200;
using rxo200gW;
using ts0003qT;

namespace rxo200P
{
	internal sealed class HWP : HWT
	{
		private HWq source;

		public HWP(Object first, Object second, HWq hWq) : base(first, second)
		{
			source = hWq;
		}

		public void r(String name)
		{
			base.l(name);
			o();
		}

		public void l(String name)
		{
			Hee hee = new Hee();
			l("", name, "", hee);
			// Clearing before adding leaves the new Hee as Y()'s only entry.
			Y().Clear();
			Y().Add(hee);
			base.l(name);
			k();
		}

		public bool A(String name)
		{
			// Reports only whether the four-argument l throws eAA; Y() is left unchanged.
			Hee hee = new Hee();
			bool result;
			try
			{
				l("", name, "", hee);
				result = true;
			}
			catch (eAA)
			{
				result = false;
			}
			return result;
		}

		public void W(String name)
		{
			base.l(name);
			// The do-while runs m at least once, then repeats while o(F()) stays positive.
			do
			{
				m();
			}
			while (o(F()) > 0);
		}

		public void r(String name, String value)
		{
			base.l(name);
			V(value);
		}

		public void d(String name)
		{
			r(name);
		}

		public void l(String name, String value)
		{
			Hee hee = new Hee();
			l("", name, "", hee);
			// The value is set on the Hee before it goes into Y().
			hee.e(value);
			Y().Clear();
			Y().Add(hee);
			base.l(name);
			Z();
		}

		public void A(String name, String value)
		{
			base.l(name);
			k(true);
			base.d(value);
		}
	}
}
