/*
 * Wide contract built around SQG keys and indexes: it yields SQG, SlV and Scc lists, looks up SBp
 * and SXB pairs and strings by key, and takes integers, flags and item lists.
 */
namespace eeo160j
{
	internal interface SDp
	{
		bool fc();

		SlF<SQG> SO(int index);

		SlF<SlV> fN();

		SlF<SlV> fU();

		SlF<SlV> fp();

		int fI();

		SBl fv();

		void jO(int first, int second);

		SBR<SBp, SXB> jK(SQG key, int index);

		string SK(SQG key);

		SlF<Scc> Sz(SQG key);

		void jz(int index, SlF<SQG> keys);

		void GR(bool flag);

		void TR(SlF<Scc> items, SXQ options);

		void Tx(SBR<string, SBB> map, bool flag);

		void T(bool first, bool second, SlF<SQG> keys, SBZ<string, ScG> map, ScG[] items, int count);

		void Gx(int value);

		int fM();

		void Gj(int value);

		int fE();

		bool GT(SQG key);
	}
}
