/*
 * Builds the four values sent with a prepare request. In order they are: a handle slot of type
 * RHU.S(4) with Y set to 1, the declaration text, the statement rendered as text, and an options
 * value of 1. The two text values use the collation passed in.
 */
using System.Data.SqlTypes;
using System.Resources;
using System.Security.Permissions;

namespace ruo240C
{
	internal sealed class KxO
	{
		public KxO(vdW statement, GKt parameters, KzR collation)
		{
            this.statement = statement;
            this.parameters = parameters;
            this.collation = collation;
		}

		public vaG<Kzz> f(string declaration)
		{
			vaG<Kzz> values = new vaG<Kzz>();
			Kzz handle = new Kzz();
			handle.Q = RHU.S(4);
			// Y is 1 only on the handle slot; the other three values keep their default Y.
			handle.Y = 1;
			values.Add(handle);
			Kzz declarations = new Kzz();
			declarations.Q = RHU.p(this.collation);
			declarations.H = declaration;
			values.Add(declarations);
			Kzz text = new Kzz();
			text.Q = RHU.p(this.collation);
			// The statement is written through a vdz writer built on the model from vzU.W, and the
			// writer's text is what gets sent.
			text.H = this.FormatStatement();
			values.Add(text);
			Kzz options = new Kzz();
			options.Q = RHU.S(4);
			options.H = (byte)1;
			values.Add(options);
			return values;
		}

		private string FormatStatement()
		{
			JO model = vzU.W();
			vdz writer = vdz.x(model);
			writer.S(this.statement);
			return writer.p();
		}

		private vdW statement;

		private KzR collation;

		private GKt parameters;
	}
}
