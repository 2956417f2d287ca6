/*
 * Holds a three-part version parsed from a dotted string, with 2.0.0, 3.0.0 and 4.0.0 kept as
 * shared instances.
 */
using System;

namespace dgp200P
{
	internal sealed class uNX
	{
		public static uNX Version2 = new uNX("2.0.0");
		public static uNX Version3 = new uNX("3.0.0");
        public static uNX Version4 = new uNX("4.0.0");


        public readonly int Major;
        public readonly int Minor;
        public readonly int Patch;

        protected internal uNX(string version)
		{
            // Parsing stops at the first failure and keeps 3, 0, 0 for the rest. If NJ.VV yields
            // only 4 and 2, reading items[2] throws, giving Major 4, Minor 2 and Patch 0.
            int[] parts = new int[3] { 3, 0, 0 };
			try
			{
				string[] items = NJ.VV(version, ".");
				parts[0] = int.Parse(items[0]);
				parts[1] = int.Parse(items[1]);
				parts[2] = int.Parse(items[2]);
			}
			catch (Exception)
			{

			}

			this.Major = parts[0];
			this.Minor = parts[1];
			this.Patch = parts[2];
		}
	}
}
