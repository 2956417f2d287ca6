/*
 * Takes no arguments. It passes WJG.h() to WJG.W.U and returns WJG.W.b().
 */
namespace rxo220u
{
	internal sealed class Wph : WAX
	{
		public override object ov(object[] args, bool flag)
		{
			WJG.W.U(WJG.h());
			object result = WJG.W.b();
			return result;
		}

		public override int Py()
		{
			int count = 0;
			return count;
		}

		public override int Pa()
		{
			int count = 0;
			return count;
		}

		public override string PD()
		{
			string name = "TODAY";
			return name;
		}
	}
}
