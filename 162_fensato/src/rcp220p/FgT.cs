/*
 * Collects named, typed variables in three parallel lists kept in step by W. Index i in c, L and i
 * refers to the same variable, and W() returns their count. Duplicate names are kept.
 */
namespace rcp220p 
{
	internal sealed class FgT
	{
		// The variable names.
		private readonly Wjh<string> names = new Wjh<string>();

		// The contents of the variables.
		private readonly Wjh<object> values = new Wjh<object>();

		// The types of the variables.
		private readonly Wjh<int> types = new Wjh<int>();

		public FgT()
		{
		}

		public void W(string name, object value, int type)
		{
			names.Add(name);
			values.Add(value);
			types.Add(type);
		}

		public string[] c()
		{
			string[] result = names.J();
			return result;
		}

		public object[] L()
		{
			object[] result = values.J();
			return result;
		}

		public int[] i()
		{
			int[] result = types.J();
			return result;
		}

		public int W()
		{
			int result = values.qB();
			return result;
		}
	}
}
