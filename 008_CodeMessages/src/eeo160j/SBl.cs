/*
 * Declares access to an Scc list, SBp lists by name, and an SXQ value.
 */
namespace eeo160j
{
	internal interface SBl
	{
		SlF<Scc> Lc();

		SlF<SBp> Gp(string name);

		SXQ LN();
	}
}
