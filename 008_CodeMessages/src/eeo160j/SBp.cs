/*
 * Combines four interfaces with members taking or returning an SQG key, strings, SOV values,
 * integers and flags, and an equality check against another SBp.
 */
namespace eeo160j
{
	internal interface SBp : Sll, SlV, Sln, SlR
	{
		SQG Lh();

		void Gc(SQG key);

		string LD();

		SOV Ly();

		SOV LS();

		bool LG();

		void GN(int value);

		int Lf();

		void TS(int index, ScG item);

		void GU(SBp other);

		SBp TG(int index, SXa.By.Rz kind);

		bool Equals(SBp other);

		int LL();

		SXa.By.Rz Lq();

		string La();
	}
}
