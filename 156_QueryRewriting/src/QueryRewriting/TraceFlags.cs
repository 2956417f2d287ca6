/*
 * Defines trace category bit flags, each a distinct power of two from 1 to 16384 so they can be
 * combined with OR, and a lowercase name string for each flag plus "all".
 */
using System.Runtime.CompilerServices;
using QueryRewriting;

namespace QueryRewriting
{
	internal class TraceFlags
	{
		/// <summary>
		/// Every bit of the uint is set, so this mask contains every flag below and any combination
		/// of them.
		/// </summary>
		public static readonly uint AllCategories = 4294967295u;

		public static readonly uint Ddl = 1u;

		/// <summary>
		/// Flags combine without overlap. For example, Insert | Delete is 2 + 16 = 18, and testing
		/// (mask &amp; Delete) != 0 finds Delete in it.
		/// </summary>
		public static readonly uint Insert = 2u;

		public static readonly uint Update = 4u;

		public static readonly uint Upsert = 8u;

		public static readonly uint Delete = 16u;

		public static readonly uint Execute = 32u;

		public static readonly uint Replicate = 64u;

		public static readonly uint Cache = 128u;

		public static readonly uint SysConnectionProps = 256u;

		public static readonly uint SelectInto = 512u;

		public static readonly uint LoggingToFile = 1024u;

		public static readonly uint CreateSchema = 2048u;

		public static readonly uint LocalViewDdl = 4096u;

		public static readonly uint DiskIo = 8192u;

		public static readonly uint HttpTestFile = 16384u;

		/// <summary>
		/// There is one name per flag, and AllName goes with AllCategories.
		/// </summary>
		public static readonly string AllName = "all";

		public static readonly string DdlName = "ddl";

		public static readonly string InsertName = "insert";

		public static readonly string UpdateName = "update";

		public static readonly string UpsertName = "upsert";

		public static readonly string DeleteName = "delete";

		public static readonly string ExecuteName = "execute";

		public static readonly string ReplicateName = "replicate";

		public static readonly string CacheName = "cache";

		public static readonly string SysConnectionPropsName = "sysconnectionprops";

		public static readonly string SelectIntoName = "selectinto";

		public static readonly string LoggingToFileName = "loggingtofile";

		public static readonly string CreateSchemaName = "createschema";

		public static readonly string LocalViewDdlName = "localviewddl";

		public static readonly string DiskIoName = "diskio";

		public static readonly string HttpTestFileName = "httptestfile";
	}
}
