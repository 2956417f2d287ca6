/*
 * Jod subclasses differing only in constructor flags: JoE sets none, Jof reuses one flag for both,
 * and Jok takes each separately.
 */
namespace frp200W
{
	internal class JoE : Jod
	{
		public JoE(JxR c, string e) : base(c, e, false, false, null)
		{
		}
	}
	internal class Jof : Jod
	{
		public Jof(JxR c, string e, bool i, int[] j) : base(c, e, i, i, j)
		{
		}
	}
	internal class Jok : Jod
	{
		public Jok(JxR c, string e, bool i, bool j, int[] l) : base(c, e, i, j, l)
		{
		}
	}
}
