/*
 * A public interface of ten typed members, each taking an object and a second value of its own
 * return type, plus one four-argument member that returns an object.
 */
using ks0D4;

namespace ks230A
{
	public interface Pze
	{
		string rA(object A, string A_1);

		long rT(object A, long A_1);

		int rw(object A, int A_1);

		short re(object A, short A_1);

		byte rQ(object A, byte A_1);

		bool rD(object A, bool A_1);

		double rf(object A, double A_1);

		float rN(object A, float A_1);

		decimal rY(object A, decimal A_1);

		uS rK(object A, uS A_1);

		object uu(object A, int A_1, int A_2, object A_3);
	}
}
