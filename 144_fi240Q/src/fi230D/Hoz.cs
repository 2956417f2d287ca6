/*
 * Most calls pass straight through to field k with the same arguments, while vFu first flushes a
 * pending nonzero ktc value before forwarding its target.
 */
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Security.Cryptography;

namespace fi230D
{
	internal sealed class Hoz : HoR, HoG
	{
		public void vFh(bool value)
		{
			k.vFh(value);
		}

		public void vFt(bool value)
		{
			k.vFt(value);
		}

		public override void vve()
		{
			// The base class's vve runs before k's.
			base.vve();
			k.vve();
		}

		public void vFu(Hoy target)
		{
			// A nonzero ktc goes to kta.J, m.G and k.vFe, then k.a runs; resetting ktc to 0 makes
			// a repeated vFu call skip this block until ktc is set again.
			if (ktc != 0)
			{
				kta.J(ktc);
				m.G(ktc);
				k.vFe(ktc);
				k.a();
				ktc = 0;
			}

			k.vFu(target);
		}

		public void gA(byte[] buffer, int offset, int count)
		{
			k.gA(buffer, offset, count);
		}

		public void voK(int value)
		{
			k.voK(value);
		}

		public void vFK(int value)
		{
			k.vFK(value);
		}

		public void vLg()
		{
			k.vLg();
		}

		public void vLn()
		{
			k.vLn();
		}

		public void vFx(string value)
		{
			k.vFx(value);
		}

		public void vFe(long value)
		{
			k.vFe(value);
		}
	}
}
