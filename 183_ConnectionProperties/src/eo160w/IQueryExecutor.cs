/*
 * Contract that executes a dnk select into a ddp result through an Fq provider, which can be read
 * and replaced.
 */
namespace eo160w
{
	internal interface IQueryExecutor
	{
		ddp Execute(dnk select);

		Fq GetProvider();

		void SetProvider(Fq provider);
	}
}
