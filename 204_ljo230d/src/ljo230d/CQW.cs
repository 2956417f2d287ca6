/*
 * Immutable node holding a name, a Car<string> of parts, a CoN value and a flag, and it is sent to
 * visitors through kC(CQW). WO makes a deep copy: the parts are cloned and the value goes through
 * its own WO, so both must be non-null.
 */
namespace ljo230d
{
	public class CQW : CEr, CEG
	{
		private readonly string name = null;

		private readonly Car<string> parts = null;

		private readonly CoN value;

		private readonly bool mode;

		public CQW(string b, Car<string> c, CoN e, bool f)
		{
			name = b;
			parts = c;
			value = e;
			mode = f;
		}

		private CQW(CQW b)
		{
			name = b.U();
			mode = b.H();
			parts = (Car<string>) b.K().Clone();
			value = (CoN) b.F().WO();
		}

		public CoN F()
		{
			CoN result = value;
			return result;
		}

		public string U()
		{
			string result = name;
			return result;
		}

		public Car<string> K()
		{
			Car<string> result = parts;
			return result;
		}

		public void kp(CED b)
		{
			b.kC(this);
		}

		public object WO()
		{
			object result = new CQW(this);
			return result;
		}

		public bool H()
		{
			bool result = mode;
			return result;
		}
	}
}
