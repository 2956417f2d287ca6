/*
 * Turns a parsed function call into an evaluator: a name listed in OAs.I gets its arguments
 * converted through dZ, and any other name gets the placeholder nk.
 */
namespace fi240Q
{
	internal sealed class OAN : eG
	{
		protected internal override es Ec(OLL a)
		{
			es j = null;
			return j;
		}

		protected internal override es Ec(OLB function)
		{
			string name = function.C();
			OLd<OYx> raw = function.D();
			for (int index = 0; index < OAs.I.Length; index++)
			{
				if (jF.on(OAs.I[index], name))
				{
					OGI<es> jsonElements = new OGI<es>(raw.B());
					for (int argument = 0; argument < raw.B(); argument++)
					{
						jsonElements.Add(dZ(raw.Q(argument)));
					}
					// JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX go to OBe with the
					// call's own name; the other listed names (JSON_AVG, XML_EXTRACT, EXPR) go to
					// OBA with the list entry.
					if (jF.on("JSON_EXTRACT", name)
						|| jF.on("JSON_COUNT", name)
						|| jF.on("JSON_SUM", name)
						|| jF.on("JSON_MIN", name)
						|| jF.on("JSON_MAX", name))
					{
						return new OBe(function, name, jsonElements);
					}
					else
					{
						return new OBA(function, OAs.I[index], jsonElements);
					}
				}
			}
			return new nk();
		}

		internal sealed class nk : OBA
		{
			public nk()
				: base(null, null, null)
			{

			}

			/// <summary>
			/// Ignores its input and yields the same OjL named Dummy.
			/// </summary>
			public override OjN EW(xh a)
			{
				return new OjL("Dummy", 0, 0, 0);
			}
		}
	}
}
