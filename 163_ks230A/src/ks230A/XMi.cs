/*
 * Extends XMv with nine parameterless bool queries, int query and call pairs, and members taking
 * XMM, XMy and Xoe.
 */
using ks0D4;
using ks2d7;
using ks8cd;

namespace ks230A
{
	internal interface XMi : XMv
	{
		string wM();

		/// <summary>
		/// Returns the same interface type, XMi.
		/// </summary>
		XMi wG();

		void rB(XMy A, XMy A_1);

		PjN<XMy> wV();

		bool wJ();

		bool wI();

		bool wA();

		bool wT();

		bool ww();

		bool we();

		bool wQ();

		bool wD();

		bool wf();

		void AL(Xoj A);

		string wN();

		string wY();

		int wK();

		void Ac(int A);

		int wh();

		void Au(int A);

		Pzi rZ(int A, int A_1);

		void AS(Xoe A);

		XMP Ax(XMM A);

		XMP Ar(XMM A);

		XMi[] wp();

		bool ML(XMi A, Xoe A_1);

		void AM(XMP A);

		XMP wO();

		void wB();
	}
}
