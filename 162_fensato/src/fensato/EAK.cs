/*
 * Holds nine QXO objects and one integer, with one accessor per field that returns that QXO's S()
 * result or the integer, a reset method Y, and a shallow Clone.
 */
using System;

namespace fensato
{
	internal sealed class EAK : ICloneable
	{
		/// <summary>
		/// Calls o() on all nine QXO fields in declaration order and sets the integer to zero.
		/// </summary>
		public void Y()
		{
			this.first.o();
			this.second.o();
			this.third.o();
			this.fourth.o();
			this.number = 0;
			this.fifth.o();
			this.sixth.o();
			this.seventh.o();
			this.eighth.o();
			this.ninth.o();
		}

		public string S()
		{
			string result = this.first.S();
			return result;
		}

		public string g()
		{
			string result = this.second.S();
			return result;
		}

		public string L()
		{
			string result = this.third.S();
			return result;
		}

		public string n()
		{
			string result = this.fourth.S();
			return result;
		}

		public int P()
		{
			int result = this.number;
			return result;
		}

		public string e()
		{
			string result = this.fifth.S();
			return result;
		}

		public string f()
		{
			string result = this.sixth.S();
			return result;
		}

		public string Q()
		{
			string result = this.seventh.S();
			return result;
		}

		public string h()
		{
			string result = this.eighth.S();
			return result;
		}

		public string b()
		{
			string result = this.ninth.S();
			return result;
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly: the clone refers to the same nine QXO objects
		/// as the source, so changes made through either instance show in both, while the integer
		/// is copied by value.
		/// </summary>
		public object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}

		/// <summary>
		/// Each QXO field is created along with the instance.
		/// </summary>
		private QXO first = new QXO();

		private QXO second = new QXO();

		private QXO third = new QXO();

		private QXO fourth = new QXO();

		private int number;

		private QXO fifth = new QXO();

		private QXO sixth = new QXO();

		private QXO seventh = new QXO();

		private QXO eighth = new QXO();

		private QXO ninth = new QXO();
	}
}
