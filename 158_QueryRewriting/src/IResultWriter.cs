/*
 * Name-keyed registry of BaseCipher objects with register, get, remove and clear.
 */
namespace QueryRewriting {
	internal interface IResultWriter
	{
		void Register(string name, BaseCipher cipher);

		BaseCipher Get(string name);

		void Remove(string name);

		void Clear();
	}
}
