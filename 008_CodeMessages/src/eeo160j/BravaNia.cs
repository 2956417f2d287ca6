namespace eeo160j
{
	internal interface BravaNia
	{
		/// <summary>
		/// Interface for an object that holds Sle lists, ScG items and boolean flags, and can merge
		/// with another BravaNia.
		/// </summary>
		SDc fK();

		int fz();

		void TW(SDp source, int index);

		void LR();

		void GB(BravaNia other);

		bool GW(bool flag);

		SlF<Sle> GW(SlF<Sle> items);

		SlF<Sle> Lx();

		int Lj();

		ScG[] LT();

		bool Gh(bool flag);

		bool LB();

		void GD(Sil item);

		Sle Gy(Sle item);
	}
}
