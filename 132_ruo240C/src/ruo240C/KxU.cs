/*
 * Builds the value list for executing a prepared statement: the handle comes first, then one value
 * per parameter in order.
 */
namespace ruo240C
{
	internal sealed class KxU
	{
		public KxU(object handle, GKt parameters, KxE options)
		{
            this.handle = handle;
            this.parameters = parameters;
            this.options = options;
		}

		public vaG<Kzz> L()
		{
			vaG<Kzz> values = new vaG<Kzz>();
			Kzz first = new Kzz();
			first.Q = RHU.S(4);
			first.H = this.handle;
			values.Add(first);
			for (int i = 0; i < this.parameters.H(); i++)
			{
				Kzz value = new Kzz();
				GKN parameter = this.parameters.x(i);
				// Each value's type comes from the parameter's type code through Kxm.x. Its dnd is
				// then replaced with one derived from the options' m.
				value.Q = Kxm.x(parameter.f());
				value.Q.dnd = KqG.BX(this.options.m);
				value.H = parameter.t();
				values.Add(value);
			}
			return values;
		}

		private object handle;

		private GKt parameters;

		private KxE options;
	}
}
