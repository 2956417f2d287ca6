/*
 * Holds two public flags, M and B, behind a private constructor.
 */
namespace dwo240f
{
	internal class JXh {
		public bool M = false;
		public bool B = false;
		private JXh(){}
	}
}
