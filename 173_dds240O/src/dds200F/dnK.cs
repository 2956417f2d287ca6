/*
 * Builds the chain of Wo handlers for a connection and holds static setup: the KpK option set in
 * cta and the map M from upper-case operation names to the types that implement them. v creates
 * each handler with the previous one as its parent and returns the last one built, an Ly holding a
 * dxL, as the outer end of the chain. The static constructor fills both cta and M once, before
 * either is first used.
 */
using System;

namespace dds200F 
{	using System;

	internal class dnK  
	{	public static jKi<string, Type> M = new jKi<string, Type>();
		public static jKi<string, Type> I = null;
		/// <summary>
		/// With KHe.U the chain is Kdb, Kdg, jdx, gU, then Ly; any other mode leaves out jdx and gU
		/// and gives Kdb, Kdg, Ly.
		/// </summary>
		public static Wo v(qr connection, KHe mode)
		{	Wo result;
			if (mode == KHe.U)
			{	Wo first = new Kdb(connection, null);
				Wo second = new Kdg(connection, first);
				Wo parent2 = new jdx(connection, second);
				Wo parent3 = new gU(connection, parent2);
				result = new Ly(connection, parent3, new dxL());
			}
			else
			{	Wo parent1 = new Kdb(connection, null);
				Wo parent2 = new Kdg(connection, parent1);
				result = new Ly(connection, parent2, new dxL());
			}
			return result;
		}
		public static KpK cta = null;
		static dnK() {
			I = null;
			cta = new KpK();
			// Boolean options are stored as boxed object values; the others are strings, string
			// arrays, a Type or enum members.
			cta.O(Kpj.SupportsLimit, (object)true);
			cta.O(Kpj.SubStringMode, "Disable");
			cta.O(Kpj.SupportsProjection, (object) true);
			cta.O(Kpj.SnapshotModeAvailable, (object) true);
			cta.O(Kpj.QueryMode, tW.T);
			cta.O(Kpj.OppositeStringDelimiters, Knp.blo);
			cta.O(Kpj.IndexTableSuffixes, new string[] { "SecondaryIndex" });
			cta.O(Kpj.ColumnsOnlyAgainstTable, (object) true);
			cta.O(Kpj.Snapshots, new string[] { "CreateSchema.RSB" });
			cta.O(Kpj.StatementObjectClass, typeof(dnq));
			cta.O(Kpj.SupportedAggregates, new string[] { "COUNT" });
			cta.O(Kpj.CustomColumnMappingExtendedProperties, new string[] { "DynamoDBType=dyndb_type" });
			cta.O(Kpj.SupportsWildcardMatching, (object) false);

			// Keys are upper-case dotted operation names; each maps to the Type that carries out
			// that operation.
			M.H("MELMETRO.DYNAMODBADOOPS.EXECUTEOPERATION", typeof(dno));
			M.H("MELMETRO.DYNAMODBADOOPS.SELECT", typeof(dni));
			M.H("MELMETRO.DYNAMODBADOOPS.MULTITHREADSELECT", typeof(dnS));
			M.H("MELMETRO.DYNAMODBADOOPS.ADD", typeof(dnd));
			M.H("MELMETRO.DYNAMODBADOOPS.UPDATE", typeof(dnc));
			M.H("MELMETRO.DYNAMODBADOOPS.DELETE", typeof(dnW));
			M.H("MELMETRO.DYNAMODBADOOPS.RETURNTABLECOLUMNS", typeof(dnH));
			M.H("MELMETRO.DYNAMODBADOOPS.RETURNTABLES", typeof(dnU));
			M.H("COREOPS.CREATESCHEMA", typeof(LA));
		}
	}
}
