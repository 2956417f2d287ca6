/*
 * Supplies column descriptors for a data-returning command from the prepared query stored on its
 * Qml. UO returns the cached descriptors while the parameter hash is unchanged; otherwise it
 * reruns the prepared query and rebuilds them.
 */
using System;

using Pk;

namespace pelnefen
{
	internal class QmA : AeT
	{

		private Qml command;
		private QhZ accessor;
		private Aey[] descriptors;
		private int lastParamHash = 0;

		public QmA(Qml command, QhZ DAX) : base(new Aey[0], null)
		{

			this.command = command;
			accessor = DAX;


		}


		private Aey[] BuildDescriptors(ArO[] Z)
		{
			descriptors = Aes.n(Z);
			return descriptors;
		}


		private bool ParametersChanged(AeW C)
		{
			// Folds each parameter into h = 31*h + valueHash + nameHash, with a null value
			// counting 0. The finally block always stores the new hash.
			int next_hashcode = 1;
			try
			{
				using (Braretec<AeV> it = C.o())
				{
					while (it.MoveNext())
					{
						AeV p = it.Current;
						Object para = p.Q();
						string n = p.l();
						next_hashcode = 31 * next_hashcode + ((para == null) ? 0 : para.GetHashCode()) + n.GetHashCode();
					}
				}

				// Indicate different hashcode to flag descriptor recheck
				return (lastParamHash != next_hashcode);

			}
			finally
			{
				lastParamHash = next_hashcode;
			}
		}

		public override Aey[] UO()
		{
			AeW tp = command.wg();

			if (!ParametersChanged(tp) && descriptors != null)
			{
				return descriptors;
			}

			Qmx prepstmt = command.K();
			var actcommand = command.wM();
			ArO[] resultset = prepstmt.yq();

			// Parameters pass through the accessor's mapping before the query runs with behaviour
			// 2, and then the column metadata is read again.
			tp = accessor.d(tp, actcommand.o());
			prepstmt.x(tp, 2, false);

			resultset = prepstmt.yq();

			return BuildDescriptors(resultset);
		}

	}
}
