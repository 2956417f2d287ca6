/*
 * Holds named constants: single-bit uint flags and lowercase category name strings.
 */
namespace QueryRewriting
{
	internal class TraceOptions
	{
		public TraceOptions ()
		{
		}
		/// <summary>
		/// All 32 bits set, so it turns on every flag below at once.
		/// </summary>
		public static readonly uint AllFlags = 4294967295u;
		/// <summary>
		/// Each flag is one power of two; FlagOne equals the bit ConnectionStringMasker tests to
		/// sort keys.
		/// </summary>
		public static readonly uint FlagOne = 1u;
		public static readonly uint FlagTwo = 2u;
		public static readonly uint FlagFour = 4u;
		public static readonly uint FlagEight = 8u;
		/// <summary>
		/// This value and those from 256 through 8192 equal the bits ConnectionStringMasker tests
		/// for masking, key skipping and dropping non-string values. SetFlags there takes an int,
		/// so a uint needs a cast.
		/// </summary>
		public static readonly uint MaskByIgnoreFlag = 16u;
		public static readonly uint MaskByLookupFlag = 32u;
		public static readonly uint FlagSixtyFour = 64u;
		public static readonly uint FlagOneTwentyEight = 128u;
		public static readonly uint FilterPrivateKeysFlag = 256u;
		public static readonly uint FilterLogSettingsFlag = 512u;
		public static readonly uint FilterRestrictedKeysFlag = 1024u;
		public static readonly uint FilterHiddenKeysFlag = 2048u;
		public static readonly uint FilterHiddenPropertiesFlag = 4096u;
		public static readonly uint HashNonStringFlag = 8192u;
		public static readonly uint FlagSixteenK = 16384u;
		public static readonly uint FlagThirtyTwoK = 32768u;
		/// <summary>
		/// Category names are plain lowercase strings; nothing here ties them to the flags above.
		/// </summary>
		public static readonly string AllCategory = "all";
		public static readonly string DdlCategory = "ddl";
		public static readonly string InsertCategory = "insert";
		public static readonly string UpdateCategory = "update";
		public static readonly string UpsertCategory = "upsert";
		public static readonly string DeleteCategory = "delete";
		public static readonly string ExecuteCategory = "execute";
		public static readonly string ReplicateCategory = "replicate";
		public static readonly string CacheCategory = "cache";
		public static readonly string SysConnectionPropsCategory = "sysconnectionprops";
		public static readonly string SelectIntoCategory = "selectinto";
		public static readonly string LoggingToFileCategory = "loggingtofile";
		public static readonly string CreateSchemaCategory = "createschema";
		public static readonly string LocalViewDdlCategory = "localviewddl";
		public static readonly string DiskIoCategory = "diskio";
		public static readonly string HttpTestFileCategory = "httptestfile";
		public static readonly string RowsetDiskBufferCategory = "rowsetdiskbuffer";
	}
}
