/*
 * Wraps one eHe reader and builds objects around it. The reader is created with the given context
 * as its lock object, and every factory wraps that same reader in an eeN or eeZ source together
 * with the context. h passes a name to the reader, U registers a listener on it, and g winds it
 * down and disposes it.
 */
namespace rxo200P
{
	internal sealed class eHH
	{
		private eHe reader;

		private object context;

		public eHH(object context)
		{
			this.context = context;
			reader = new eHe(null, context);
		}

		public void h(string name)
		{
			reader.xE(name);
		}

		public void g()
		{
			// Calls TL once if r() first returns true, then keeps calling r() until it returns
			// false, and only then disposes the reader.
			if (((eHF)reader).r())
			{
				reader.TL();
			}
			while (((eHF)reader).r())
			{
			}
			reader.Dispose();
		}

		public eic I()
		{
			eee source = new eeN(reader);
			return new eic(source, context);
		}

		public eid n(string name, eic header, eiZ table)
		{
			// Only this factory uses eeZ rather than eeN, and it also passes name, header and
			// table through.
			eee source = new eeZ(reader);
			return new eid(source, context, name, header, table);
		}

		public eiN V()
		{
			eee source = new eeN(reader);
			return new eiN(source, context);
		}

		public eiZ c()
		{
			eee source = new eeN(reader);
			return new eiZ(source, context);
		}

		public eWF s()
		{
			eee source = new eeN(reader);
			return new eWF(source, context);
		}

		public void U(ePN listener)
		{
			reader.J(listener);
		}
	}
}
