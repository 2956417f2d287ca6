/*
 * Defines an abstract codec that writes a long into a byte-array slice and reads one back; two
 * sealed variants forward both operations to their own pair of UJI routines.
 */
namespace dto200R
{
	internal abstract class Uwz
	{
		public abstract void Ap(long value, byte[] buffer, int offset, int length);
		public abstract long YB(byte[] buffer, int offset, int length);
	}

	internal sealed class Upl : Uwz
	{
		/// <summary>
		/// Each override only delegates; Upl and UpA differ solely in which UJI routines they call.
		/// </summary>
		public override void Ap(long value, byte[] buffer, int offset, int length)
		{
			UJI.F(value, buffer, offset, length);
		}

		public override long YB(byte[] buffer, int offset, int length)
		{
			long result = UJI.rr(buffer, offset, length);
			return result;
		}
	}

	internal sealed class UpA : Uwz
	{
		public override void Ap(long value, byte[] buffer, int offset, int length)
		{
			UJI.xg(value, buffer, offset, length);
		}

		public override long YB(byte[] buffer, int offset, int length)
		{
			long result = UJI.rB(buffer, offset, length);
			return result;
		}
	}
}
