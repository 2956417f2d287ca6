namespace dgp230B
{
	/// <summary>Implements the ScopeIdentityStatement class for the MongoDB provider.</summary>
	/// <remarks>The ScopeIdentityStatement class is used to correctly return a single row in response to a
	/// SELECT SCOPE_IDENTITY() query, which is used by some applications in order to retrieve values for auto-increment
	/// columns.</remarks>
	internal sealed class PuQ : RZ
	{
		private bool scopeIdentityEnabled;

		protected internal override void MM()
		{
			// SCOPE_IDENTITY support is looked up once, during preparation, and the result is kept
			// for Ms.
			Nk scopeIdentity = bni.Hw().Cg(new PLb("SCOPE_IDENTITY", new PTk<PTX>()));
			scopeIdentityEnabled = scopeIdentity.Cr();
		}

		protected internal override eD Ms()
		{
			eD eResult;
			if (scopeIdentityEnabled)
			{
				// When supported, a one-row insert-style statement is run so that its result
				// supplies the identity value.
				PuM st = new PuM();
				st.b(bni);
				st.CM(C);
				st.f(1);
				st.Mw();
				eResult = st.Ms();
			}
			else
			{
				// Otherwise a result with no columns is built, so the caller still gets a valid,
				// empty reply.
				eD empty = new Pes(bni, null).E(new jWj[0], new vvG()).L();
				Zs settings = new Zs(bni, null, new jWj[0]);
				// Option 135 is set to "Disable" only for this empty result.
				settings.m((jWG)135, "Disable");
				Pec rows = new Pec(bni, C.X(), empty);
				rows.c(new Pyj(empty.NA()));
				rows.D(settings);
				rows.o(false);
				rows.X();
				eResult = rows;
			}
			return eResult;
		}
	}
}
