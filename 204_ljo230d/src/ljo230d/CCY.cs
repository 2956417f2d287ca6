/*
 * Contract for a view provider: it takes a schema, lists view names, returns view columns, expands
 * view references, reports whether it is enabled, and creates, alters or drops views.
 */
namespace ljo230d
{
	internal abstract class CCY
	{
		public static readonly string N = "TABLES";

		public static readonly string C = "VIEWS";

		public abstract void vS(string schema);

		public abstract string[] vA(string type);

		public abstract uNu[] Cf(string catalog, string schema, string view);

		public abstract Col Ep(Col column, bool force);

		public abstract bool qn();

		public abstract bool EC(string name, CoN definition);

		public abstract bool EE(string name, CoN definition);

		public abstract bool vO(string name);
	}
}
