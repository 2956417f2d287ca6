/*
 * Wraps a single map from string keys to lists of qeR rows.
 */
using dno230Y;

namespace dno230Y {
	internal sealed class qJb
	{
		public hXJ<string, qhu<qeR>> J = new hXJ<string, qhu<qeR>>();
	}
}
