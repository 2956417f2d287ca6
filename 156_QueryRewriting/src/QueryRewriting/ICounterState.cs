/*
 * Declares counter state made of int, long and text values and four bool flags. Most values come
 * in get/set pairs. SetCounterBlock, SetCounterFlags and SetCounterLongFlags set several values at
 * once, together with a flag array.
 */
namespace QueryRewriting
{
	internal interface ICounterState
	{
		int GetCounterA();

		/// <summary>
		/// Sets a named int, separate from the get/set pairs for B and C.
		/// </summary>
		void SetCounterName(string name, int value);

		long GetCounterLong();

		void SetCounterLong(long value);

		int GetCounterB();

		void SetCounterB(int value);

		int GetCounterC();

		void SetCounterC(int value);

		void SetCounterBlock(long offset, int first, int second, int third, int fourth, bool[] flags);

		void SetCounterFlags(int first, int second, bool[] flags);

		void SetCounterLongFlags(long offset, int count, bool[] flags);

		/// <summary>
		/// Only flags A and B have setters here; IsFlagC and IsFlagD are read-only through this
		/// interface.
		/// </summary>
		bool IsFlagA();

		bool IsFlagB();

		void SetFlagA(bool value);

		bool IsFlagC();

		bool IsFlagD();

		void SetFlagB(bool value);

		void SetCounterText(string text);

		string GetCounterText();

		/// <summary>
		/// SetCounterLabel has no matching getter in this interface.
		/// </summary>
		void SetCounterLabel(string label);
	}
}
