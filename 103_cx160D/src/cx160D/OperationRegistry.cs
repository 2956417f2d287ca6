/*
 * Static registry for the operation types. Its static constructor registers a TranslatorFactory
 * with Ny.d, adds two UseOAuth property overrides and maps nine upper-case operation keys to their
 * operation types. The other static fields hold plain defaults: one flag true, one false, an empty
 * name array and two null references.
 */
using System;
using System.Data.Common;

using evdefen.adapterbase;

using evdefen.core;
using evdefen.tds;
using evdefen.util;

namespace cx160D
{
    class OperationRegistry
    {
        public static bool FeatureDisabled = false;
        public static bool FeatureEnabled = true;
        public static string[] OptionalNames = null;
        public static string[] EmptyNames = new string[0];
        public static FoE<string, Type> Operations = new FoE<string, Type>();
        public static FoE<string, Type> ExtraOperations = null;
        public static vm PropertyOverrides = new vm();

        /// <summary>
        /// C# runs this constructor once, before the first use of any static member, so the map and
        /// the factory are in place by then.
        /// </summary>
        static OperationRegistry()
        {
            Ny.d(new TranslatorFactory());
            
            PropertyOverrides.N("UseOAuth=*");
            PropertyOverrides.N("UseOAuthForSchemaQuery=true");
            Operations.J("MELMETRO.OFFICE365ADOOPS.SELECT", typeof(SelectOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.INSERT", typeof(InsertOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.DELETE", typeof(DeleteOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.UPDATE", typeof(UpdateOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.EXECUTEOPERATION", typeof(ExecuteOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.EXECUTESEARCH", typeof(SearchOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.GETCOLUMNS", typeof(GetColumnsOperation));
            Operations.J("MELMETRO.OFFICE365ADOOPS.LISTENTITIES", typeof(ListEntitiesOperation));
        }
    }
}
