/*
 * Holds three objects read as first, second and third.
 */
namespace QueryEngine {
	internal interface ITripleValue {
		object GetFirst();
		object GetSecond();
		object GetThird();
	}

}
