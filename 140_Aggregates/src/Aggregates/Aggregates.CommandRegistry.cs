/*
 * Holds the static lookup tables used to dispatch commands and the factory that chains a
 * connection's handler stages. The static constructor fills ConverterMap and CommandTypes once,
 * before the class is first used. BuildPipeline builds a fresh chain on every call.
 */
#pragma warning disable
using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using dpp2478p5f5;
using dpp23Q8Y;
using dppu23W;
using dppf24dF;
using dppg24Ug;
using dppk24kV;
using dppx24F9;
using pfv096W;
using pfvr96e;
using pfvw96f;
using pfvy958;
using pq11Kbw;
using pq11Kbv;
using pq11KZ4;
using pq11K1J;
using pq11K1P;
using pq11K03;
using pq11KyN;
using pq11KxQ;
using pq11Kti;
using pq11Ktj;
using pq11Kul;
using pq11KM3;
using pq11KPT;
using pq11KNW;
using pq11Kmo;
using pq11Kno;
using pq11Kjk;
using pq11Fqw;
using pq11KnK;
using pq11Kn4;
using pq11KnL;
using pq11KkD;
using pq11Kl6;
using pq11KlG;
using pq11KKD;
using pq11KLW;
using pq11Kw7;
using pq11Kwg;
using pq10KFV;
using pq10KE3;
using pq10KKz;
using pq10KGD;
using pq10KH4;
using pq10Kx6;
using pq10Kxq;
using pq10Kyf;
using pq10Kyl;
using pq10Kzd;
using pq10Kzo;
using pq10Kuv;
using pq10Jzg;
using pq10Jzu;
namespace Aggregates {
	internal class CommandRegistry {
		public static KeyedCollection<string, System.Type> ClrTypeMap;

		/// <summary>
		/// Maps upper-case command names to the handler types that serve them, such as
		/// ListColumnsCommand for LISTCOLUMNS or TestConnectionCommand for TESTCONNECTION.
		/// </summary>
		public static KeyedCollection<string, System.Type> CommandTypes = new KeyedCollection<string, System.Type>();
		public static NNg ConverterMap = new NNg();

		/// <summary>
		/// Each stage is built with the connection and the stage before it, the first stage getting
		/// null, and the outermost stage is returned. When mode is NNJ.n the chain is HcI, Hcr,
		/// Ngx, HHb, PolicyRoleEntries. Any other mode leaves out Ngx and PolicyRoleEntries, so HHb
		/// wraps Hcr directly and is returned.
		/// </summary>
		public static fo BuildPipeline(ConnectionBase connection, NNJ mode) {
			if (mode == NNJ.n) {
				fo first = new HcI(connection, null);
				fo second = new Hcr(connection, first);
				fo third = new Ngx(connection, second);
				fo fourth = new HHb(connection, third);
				fo policy = new PolicyRoleEntries(connection, fourth);
				return policy;
			} else {
				fo first = new HcI(connection, null);
				fo second = new Hcr(connection, first);
				fo fourth = new HHb(connection, second);
				return fourth;
			}
		}

		static CommandRegistry() {
			ClrTypeMap = null;
			// ConverterMap pairs NNo codes with values of mixed kinds: string arrays, a type, and
			// shared static settings such as ServiceRequestBase.PagingColumns.
			ConverterMap.F((NNo)79, HDU.cpu);
			ConverterMap.F((NNo)93, new string[] { "yyyy-MM-dd'T'HH:mm:ss" });
			ConverterMap.F((NNo)98, ServiceRequestBase.PagingColumns);
			ConverterMap.F((NNo)74, new string[] { "User", "CompanyId" });
			ConverterMap.F((NNo)103, typeof(PolicyRoleValidator));
			ConverterMap.F((NNo)141, BaseRecordPolicy.n);
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.EXECUTESELECT", typeof(GpListReader));
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.EXECUTEWRITE", typeof(RecordWriter));
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.EXECUTESP", typeof(RecordMethodHandler));
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.LISTCOLUMNS", typeof(ListColumnsCommand));
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.LISTTABLES", typeof(ListTablesCommand));
			CommandTypes.V("MELMETRO.DYNAMICSGPADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
			CommandTypes.V("COREOPS.CREATESCHEMA", typeof(bg));
		}
	}
}
