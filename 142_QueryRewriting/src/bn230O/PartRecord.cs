/*
 * Keeps nine string-bearing parts of type mtf and one integer, and exposes each through a getter.
 * Each part getter returns whatever that part's p call gives. Reset calls U on every part and sets
 * the integer back to 0. Clone makes a shallow copy of the record.
 */
using System;
namespace bn230O
{
	internal sealed class PartRecord : ICloneable
	{
		public void Reset()
		{
			this.part1.U();
			this.part2.U();
			this.part3.U();
			this.part4.U();
			this.number = 0;
			this.part5.U();
			this.part6.U();
			this.part7.U();
			this.part8.U();
			this.part9.U();
		}

		public string GetPart1()
		{
			string result = this.part1.p();
			return result;
		}

		public string GetPart2()
		{
			string result = this.part2.p();
			return result;
		}

		public string GetPart3()
		{
			string result = this.part3.p();
			return result;
		}

		public string GetPart4()
		{
			string result = this.part4.p();
			return result;
		}

		public int GetNumber()
		{
			int result = this.number;
			return result;
		}

		public string GetPart5()
		{
			string result = this.part5.p();
			return result;
		}

		public string GetPart6()
		{
			string result = this.part6.p();
			return result;
		}

		public string GetPart7()
		{
			string result = this.part7.p();
			return result;
		}

		public string GetPart8()
		{
			string result = this.part8.p();
			return result;
		}

		public string GetPart9()
		{
			string result = this.part9.p();
			return result;
		}

		public object Clone()
		{
			// MemberwiseClone copies number by value but copies only the references to the nine
			// mtf objects, so the clone and the original share those objects and a change made
			// through one record's part shows in the other's.
			object result = base.MemberwiseClone();
			return result;
		}

		/// <summary>
		/// Each part is created with the record and never reassigned in this class, so the getters
		/// and Reset always have an object to call.
		/// </summary>
		private mtf part1 = new mtf();

		private mtf part2 = new mtf();

		private mtf part3 = new mtf();

		private mtf part4 = new mtf();

		/// <summary>
		/// Starts at 0, and Reset is the only method here that writes it.
		/// </summary>
		private int number;

		private mtf part5 = new mtf();

		private mtf part6 = new mtf();

		private mtf part7 = new mtf();

		private mtf part8 = new mtf();

		private mtf part9 = new mtf();
	}
}
