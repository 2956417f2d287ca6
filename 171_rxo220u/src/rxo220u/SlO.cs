/*
 * Plain holder for a name, an alias, a table and an operator that starts as JXY.W; name and table
 * can be read back, while alias and operator can only be set.
 */
namespace rxo220u
{
	internal class SlO
	{
		public SlO()
		{
		}

		private string name;
		private string alias;
		private JMk table;
		private JXY op = JXY.W;
		private JQl<string> values = null;

		public string l()
		{
			return this.name;
		}

		public void E(string value)
		{
			this.name = value;
		}

		public void m(JXY value)
		{
			op = value;
		}

		public void C(string value)
		{
			this.alias = value;
		}

		public JMk b()
		{
			return this.table;
		}

		public void j(JMk value)
		{
			this.table = value;
		}
	}
}
