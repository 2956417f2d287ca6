/*
 * Sets up shared registration state once, before BSn is first used. The static constructor passes
 * five key=value strings to cmi.QD and hands a new BSC to xr.f. It then creates one BSS for each
 * of six aggregate names and pairs thirteen upper-case operation names with procedure types in
 * cmh.
 */
using melmetro;
namespace ralriRen
{
    using System;
    internal class BSn
    {
        public static bool B = false;
        public static bool c = true;
        /// <summary>
        /// Matches, name for name and in order, the six BSS instances built in the static
        /// constructor.
        /// </summary>
        public static string[] i = new string[] { "SUM", "AVG", "MIN", "MAX", "COUNT", "COUNT_DISTINCT" };
        public static string[] d = null;
        public static BEf<string, Type> cmh = new BEf<string, Type>();
        public static BEf<string, Type> J = null;
        public static Po cmi = new Po();
        /// <summary>
        /// Field initializers run before this body, so cmi and cmh already exist when it calls into
        /// them.
        /// </summary>
        static BSn()
        {
            cmi.QD("PseudoColumns=CallerId,FetchXML");
            cmi.QD("IsBulkModeSupport=true");
            cmi.QD("UndocumentedProperties=GetLookUpFields");
            cmi.QD("ReplicationTimeCheckColumn=ModifiedOn");
            cmi.QD("ReplicationSupportDeleted=false");
            xr.f(new BSC());
            // Each aggregate is built with 1 as both minArgs and maxArgs and with useAlias true,
            // so BSS.C reads its result from the row under the key that AE.w gives for the column.
            Px.c(new BSS("SUM", "double", 1, 1, true));
            Px.c(new BSS("AVG", "double", 1, 1, true));
            Px.c(new BSS("MIN", "double", 1, 1, true));
            Px.c(new BSS("MAX", "double", 1, 1, true));
            Px.c(new BSS("COUNT", "int", 1, 1, true));
            Px.c(new BSS("COUNT_DISTINCT", "int", 1, 1, true));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.ASSIGN", typeof(Bnw));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.ASSOCIATEREQUEST", typeof(BnA));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.DISASSOCIATEREQUEST", typeof(BSu));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.EXECUTESTOREDPROCEDURE", typeof(BSd));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.GETSTSURL", typeof(BSA));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.GETPICKLISTMAPPING", typeof(BSw));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.SETSTATE", typeof(BSr));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.EXECUTESELECT", typeof(BSY));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.EXECUTEMERGE", typeof(BSJ));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.EXECUTEPOST", typeof(BSo));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.EXECUTEDELETE", typeof(BSV));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.LISTCOLUMNS", typeof(BSP));
            cmh.c("MELMETRO.DYNAMICSCRMADOOPS.LISTTABLES", typeof(BSx));
            return;
        }
    }
}
