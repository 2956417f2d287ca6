/*
 * Defines the scripting options as single bits in a uint, each with a lower-case name beside it;
 * the class has only static fields.
 */
namespace DataProvider {

    internal class ScriptingOptions {

        //- ooooooooM Nested Classes oooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Fields oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        public static readonly uint AllFlags = uint.MaxValue;
        /// <summary>
        /// Each flag is a distinct power of two from 0x1 to 0x2000, so options combine with OR and
        /// are tested with AND: InsertFlag | UpdateFlag is 0x6, and 0x6 &amp; DeleteFlag is 0.
        /// AllFlags sets all 32 bits, covering these 14 flags and every unused higher bit.
        /// </summary>
        public static readonly uint DdlFlag = 0x00000001;
        public static readonly uint InsertFlag = 0x00000002;
        public static readonly uint UpdateFlag = 0x00000004;
        public static readonly uint UpsertFlag = 0x00000008;
        public static readonly uint DeleteFlag = 0x00000010;
        public static readonly uint ExecuteFlag = 0x00000020;
        public static readonly uint ReplicateFlag = 0x00000040;
        public static readonly uint CacheFlag = 0x00000080;
        public static readonly uint SysConnectionPropsFlag = 0x00000100;
        public static readonly uint SelectIntoFlag = 0x00000200;
        public static readonly uint LoggingToFileFlag = 0x00000400;
        public static readonly uint CreateSchemaFlag = 0x00000800;
        public static readonly uint LocalViewDdlFlag = 0x00001000;
        public static readonly uint DiskIoFlag = 0x00002000;

        /// <summary>
        /// Each name sits beside the flag of the same name, but nothing in this class maps one to
        /// the other. ToLower is applied to literals that are already lower case.
        /// </summary>
        public static readonly string All =   "all".ToLower();
        public static readonly string Ddl = "ddl".ToLower();
        public static readonly string Insert = "insert".ToLower();
        public static readonly string Update = "update".ToLower();
        public static readonly string Upsert =   "upsert".ToLower();
        public static readonly string Delete =   "delete".ToLower();
        public static readonly string Execute = "execute".ToLower();
        public static readonly string Replicate =   "replicate".ToLower();
        public static readonly string Cache = "cache".ToLower();
        public static readonly string SysConnectionProps =   "sysconnectionprops".ToLower();
        public static readonly string SelectInto =   "selectinto".ToLower();
        public static readonly string LoggingToFile =   "loggingtofile".ToLower();
        public static readonly string CreateSchema = "createschema".ToLower();
        public static readonly string LocalViewDdl =   "localviewddl".ToLower();
        public static readonly string DiskIo =   "diskio".ToLower();

        //- ooooooooM Properties oooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Constructors ooooooooooooooooooooooooooooooooooooooooooooooooo

        public ScriptingOptions() { }

        //- ooooooooM Object overrides oooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Delegates ooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Events oooooooooooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Event Handlers ooooooooooooooooooooooooooooooooooooooooooooooo

        //- ooooooooM Methods oooooooooooooooooooooooooooooooooooooooooooooooooooooo
    }
}
