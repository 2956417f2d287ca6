/*
 * Mostly parameterless queries, each paired with a one-argument call of the same type, followed by
 * byte-buffer calls and calls taking CQH and Cgu. Many names are reused as overloads whose
 * argument type differs from what the same-named query returns, so the argument type, not the
 * name, decides which member runs.
 */
using ks0D4;
using ks2d7;
using ks323;
using ks484;
using ks8cd;

namespace ks230A
{
	internal interface Crg
	{
		object cLh();

		void cLS(object A);

		string cLp();

		void cLx(string A);

		int cLO();

		void cLr(int A);

		string cLB();

		void cLM(string A);

		int cLZ();

		void cLG(int A);

		bool ccL();

		bool ccc();

		void cLV(bool A);

		bool ccu();

		void cLJ(bool A);

		/// <summary>
		/// Returns a long, while the ccS overload further down takes a bool.
		/// </summary>
		long ccS();

		void cLI(long A);

		bool ccx();

		void cLA(bool A);

		bool ccr();

		void cLT(bool A);

		bool ccM();

		void cLw(bool A);

		int ccG();

		void cLe(int A);

		bool ccV();

		void cLQ(bool A);

		int ccJ();

		void cLD(int A);

		bool ccI();

		void cLf(bool A);

		bool ccA();

		void cLN(bool A);

		int ccT();

		void cLY(int A);

		bool ccw();

		void cLK(bool A);

		bool cce();

		/// <summary>
		/// Shares its name with the object-returning cLh at the top but takes a bool, so the
		/// compiler picks between them by argument.
		/// </summary>
		void cLh(bool A);

		bool ccQ();

		void cLp(bool A);

		int ccD();

		void cLO(int A);

		int ccf();

		void cLB(int A);

		int ccN();

		void cLZ(int A);

		int ccY();

		void ccL(int A);

		byte[] ccK();

		void ccc(byte[] A);

		int cch();

		void ccu(int A);

		bool ccp();

		void ccS(bool A);

		bool ccO();

		void ccx(bool A);

		bool ccB();

		void ccr(bool A);

		bool ccZ();

		void ccM(bool A);

		bool cuL();

		void ccG(bool A);

		void cuc();

		void ccV(bool A);

		/// <summary>
		/// The only member here that takes two bools.
		/// </summary>
		void wu(bool A, bool A_1);

		void ccJ(byte[] A);

		void GQ(byte[] A, int A_1, int A_2);

		/// <summary>
		/// Takes a buffer and three ints, one int more than GQ above.
		/// </summary>
		void xS(byte[] A, int A_1, int A_2, int A_3);

		int cuu();

		void ccI(byte[] A);

		void cuS();

		void ccA(CQH A);

		CQH cux();

		void cur();

		void ccT(Cgu A);

		void ccw(Cgu A);

		void wS(byte[] A, bool A_1);

		void Yr(Cgu A);

		void cuM();

		void wx(int A, byte[] B);
	}
}
