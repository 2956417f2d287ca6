using System;

namespace taldeza
{
	internal class Mbt
	{
		private String name;
		private String value;

		public Mbt(String name, String value)
		{
			this.name = name;
			this.value = value;
		}

		public void d(String name)
		{
			this.name = name;
		}

		public void j(String value)
		{
			this.value = value;
		}

		public String P()
		{
			return name;
		}

		public String s()
		{
			return value;
		}
	}
}
