namespace fensato
{
	internal sealed class EAr : EAh
	{
		private EAP context;

		public EAr(object first, object second, EAP owner) : base(first, second)
		{
			this.context = owner;
		}

		public void w(string text)
		{
			this.n(text);
			this.D();
		}

		public void I(string text)
		{
			try
			{
				EAA item = new EAA();
				this.j("", text, "", item);
				// Clear runs before Add, so entries already in o() are dropped and the new item is
				// the only one added.
				this.o().Clear();
				this.o().Add(item);
			}
			finally
			{
			}
			this.n(text);
			this.S();
		}

		public bool L(string text)
		{
			EAA item = new EAA();
			bool result;
			try
			{
				// Only yOE becomes false; other exceptions from j still propagate, and item is
				// discarded either way.
				this.j("", text, "", item);
				result = true;
			}
			catch (yOE)
			{
				result = false;
			}
			return result;
		}

		public void Y(string text)
		{
			this.n(text);
			bool more;
			// br runs at least once and repeats while c(h()) returns a value above zero.
			do
			{
				this.br();
				more = (((EgV)this).c(this.h()) > 0);
			}
			while (more);
		}

		public void V(string text, string value)
		{
			this.n(text);
			this.U(value);
		}

		public void f(string text)
		{
			this.w(text);
		}

		public void a(string text, string value)
		{
			EAA item = new EAA();
			this.j("", text, "", item);
			item.DD(value);
			this.o().Clear();
			this.o().Add(item);
			this.n(text);
			this.bb();
		}

		public void w(string text, string value)
		{
			this.n(text);
			this.Q(true);
			this.o(value);
		}

		public void X(string text, string value)
		{
			EAA item = new EAA();
			EAA secondItem = new EAA();
			QXO head = new QXO();
			QXO tail = new QXO();
			// Egh.L receives head and tail before their S() results are used below.
			Egh.L(value, head, tail, true);
			this.j("", text, "", item);
			this.j("", head.S(), "", secondItem);
			this.n(text);
			this.V(item.P());
			this.D(secondItem.P(), tail.S());
		}
	}
}
