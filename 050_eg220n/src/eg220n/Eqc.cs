/*
 * Holds a function call that can appear as a table source: its name, an optional qualifier, the
 * argument expressions and an optional list of options. The two-argument constructor leaves the
 * qualifier and options null. ERZ uses L() as both the table name and the alias.
 */
namespace eg220n
{
	internal class Eqc
	{
		public Eqc(string name, EIT<EID> arguments) : this(name, null, arguments, null)
		{
		}

		public Eqc(string name, string qualifier, EIT<EID> arguments, EIT<EID> options)
		{
			this.name = name;
			this.qualifier = qualifier;
			this.arguments = arguments;
			this.options = options;
		}

		public EIT<EID> t()
		{
			EIT<EID> result = this.options;
			return result;
		}

		public EIT<EID> N()
		{
			EIT<EID> result = this.arguments;
			return result;
		}

		public string K()
		{
			string result = this.qualifier;
			return result;
		}

		public string L()
		{
			string result = this.name;
			return result;
		}

		private readonly EIT<EID> options;

		private readonly EIT<EID> arguments;

		private readonly string name;

		private readonly string qualifier;
	}
}
