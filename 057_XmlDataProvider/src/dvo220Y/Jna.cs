/*
 * Keeps a long value, stored in a local field when base H is null and otherwise read and written
 * through H at dob plus 8; o moves dob forward in steps of 12.
 */
namespace dvo220Y
{
	internal sealed class Jna : Jnu
	{
		public Jna(Jnk buffer, int offset) : base(buffer, offset)
		{
		}

		public Jna()
		{
		}

		public long U()
		{

			bool flag = base.H == null;
			long result;
			if (flag)
			{
				result = this.localValue;
			}
			else
			{
				result = base.H.c(this.dob + 8);
			}
			return result;
		}

		public void Q(long value)
		{

			bool flag = base.H == null;
			if (flag)
			{
				this.localValue = value;
			}
			else
			{
				base.H.K(this.dob + 8, value);
			}
		}

		public static JnM A(Jna entry)
		{

			JnM result = new JnM(((Jnu)entry).H, entry.dob);
			return result;
		}

		public int o(int count)
		{
			// Example: dob 24 with count 2 becomes 48, which is also returned.
			this.dob += count * 12;
			int result = this.dob;
			return result;
		}

		private long localValue;
	}
}
