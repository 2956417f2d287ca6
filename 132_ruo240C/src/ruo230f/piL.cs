/*
 * The connection calls the readers make: mD supplies settings, qK takes transaction values from
 * environment changes, qX marks reader start and end.
 */
namespace ruo230f
{
	internal abstract class piL
	{
		public abstract pNd mD();

		public abstract long mE();

		public abstract void qK(long p0);

		public abstract bool mc();

		public abstract void qX(bool p0);

		internal abstract pNh mu();
	}
}
