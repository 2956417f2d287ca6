/*
 * Holds a mutable name and value: P and s read them, d and j replace them. MbM uses the name as a
 * column path and the value as sample text for type guessing.
 */
using System;

namespace taldeza
{
	internal class NameValuePair
	{
		private String name;
		private String value;

		public NameValuePair(String name, String value)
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
