/*
 * Batch request: yU writes header code 13, the batch type, the query count, then each query with
 * kind 0 and its parameter list, and finally M and a flags byte.
 */
namespace rcp240Y
{
	/// <summary>This class represents a "BATCH" request object.</summary>
	internal sealed class CXV : CXG
	{
		public CXV (byte version, short streamId, short value, KJV<string> queries, KJV<Csi> parameterSets) : base (version, streamId, value)
		{
			this.queries = queries;
			this.parameterSets = parameterSets;
			batchType = 0;
			batchFlags = 64;
		}

		public override void yU (Cib writer)
		{
			COq.X (writer, Y, (byte)0, k, (byte)13);
			writer.iZ (batchType);
			writer.yB (queries.mB ());
			bool hasNames = false;

			for (int index = 0; index < queries.mB (); index++) {
				string query = queries.fQ (index);
				byte kind = 0;
				writer.iZ (kind);
				COq.a (writer, query);

				// With no parameter sets every query gets a zero count; otherwise parameterSets
				// needs an entry for each query index.
				if (parameterSets.mB () == 0) {
					writer.yB (0);
				} else {
					Csi parameters = parameterSets.fQ (index);
					writer.yB (parameters.E ());

					object[] values = parameters.W ();
					string[] names = parameters.X ();
					int[] types = parameters.O ();

					for (int position = 0; position < values.Length; position++) {
						if (names[position] != null) {
							hasNames = true;
							COq.E (writer, names[position]);
						}

						// A named parameter writes its name just before its typed value; unnamed
						// ones write only the value.
						COq.X (writer, types[position], values[position]);
					}
				}
			}

			writer.yB (base.M);
			// Bit 64 survives only if some parameter in any query had a name; an unnamed batch
			// writes 64 & ~64 = 0.
			writer.iZ (hasNames ? batchFlags : (byte)(batchFlags & ~64));
		}

		private readonly KJV<string> queries;

		private readonly KJV<Csi> parameterSets;

		private readonly byte batchType;

		private readonly byte batchFlags;
	}
}
