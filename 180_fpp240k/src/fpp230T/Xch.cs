/*
 * Holds nine RRm objects and an integer counter, each read through its own method: the nine string
 * methods each return s() of one RRm, and m returns the counter. k calls c() on every RRm and sets
 * the counter to zero. Clone makes a shallow copy, so copies share the same RRm objects.
 */
using System;

namespace fpp230T
{
	internal sealed class Xch : ICloneable
	{
		private RRm firstBuffer = new RRm();
		private RRm secondBuffer = new RRm();
		private RRm thirdBuffer = new RRm();
		private RRm fourthBuffer = new RRm();
		private RRm fifthBuffer = new RRm();
		private RRm sixthBuffer = new RRm();
		private RRm seventhBuffer = new RRm();
		private RRm eighthBuffer = new RRm();
		private RRm ninthBuffer = new RRm();
		private int number;

		/// <summary>
		/// The counter is set to zero between the fourth and fifth c() calls, but nothing else
		/// depends on that position.
		/// </summary>
		public void k()
		{
			firstBuffer.c();
			secondBuffer.c();
			thirdBuffer.c();
			fourthBuffer.c();
			number = 0;
			fifthBuffer.c();
			sixthBuffer.c();
			seventhBuffer.c();
			eighthBuffer.c();
			ninthBuffer.c();
		}

		public string N()
		{
			string text = firstBuffer.s();
			return text;
		}

		public string J()
		{
			string text = secondBuffer.s();
			return text;
		}

		public string F()
		{
			string text = thirdBuffer.s();
			return text;
		}

		public string y()
		{
			string text = fourthBuffer.s();
			return text;
		}

		public int m()
		{
			int num = number;
			return num;
		}

		public string G()
		{
			string text = fifthBuffer.s();
			return text;
		}

		public string w()
		{
			string text = sixthBuffer.s();
			return text;
		}

		public string t()
		{
			string text = seventhBuffer.s();
			return text;
		}

		public string U()
		{
			string text = eighthBuffer.s();
			return text;
		}

		public string L()
		{
			string text = ninthBuffer.s();
			return text;
		}

		public object Clone()
		{
			// MemberwiseClone copies the RRm references rather than the objects, so a clone and
			// its source share all nine; calling k on either runs c() on the same instances, while
			// number is copied by value.
			object result = MemberwiseClone();
			return result;
		}
	}
}
