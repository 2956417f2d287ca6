/*
 * Plain data holder whose constructor sets p from its argument and G to 1, leaving the other
 * fields at their defaults.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace owo220a
{
	internal class GdR
	{
		public GdR(int value)
		{
			this.p = value;
			this.G = 1;
		}

		public string o;

		public int p;

		public int x;

		public int m;

		public int R;

		public int J;

		public int G;

		public GIj N;

		public Exception j;
	}
}
