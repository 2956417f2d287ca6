/*
 * Declares the COM-visible XLL module whose fields hold the Add-in Express descriptors that
 * InitializeComponent creates, fills with descriptions and adds to one category under the names
 * CDATAQUERY, CDATAUPDATE, CDATAINSERT and CDATADELETE; the static XLLContainer methods with those
 * names do the work of each call.
 */
using System.Runtime.InteropServices;
using AddinExpress.MSO;

namespace SelneVio
{
    /// <summary>
    ///  Add-in Express Excel XLL User-Defined Functions Module for COM Add-in
    /// </summary>
    [ System.Runtime.InteropServices.GuidAttribute("F0991436-3524-4afa-9ECD-0974A11F546B"),
    System.Runtime.InteropServices.ComVisible(true)]
    public partial class RSBUDFModule:AddinExpress.MSO.ADXXLLModule
    {
        #region Add-in Express automatic code
        /// <summary>
        /// Category shown in the function list as "EvdeFen"; a function descriptor appears there
        /// only if InitializeComponent adds it to FunctionDescriptors.
        /// </summary>
        private AddinExpress.MSO.ADXExcelFunctionCategory adxExcelMelmeTroFunctionCategory;
        /// <summary>
        /// Registered as CDATAQUERY; its parameter descriptors are added in the order command,
        /// connection, provider, range, matching the arguments (query, connection, parameters,
        /// resultLocation), so reordering those Add calls changes which description each argument
        /// shows.
        /// </summary>
        private AddinExpress.MSO.ADXExcelFunctionDescriptor melmetroCall;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbcall_connection;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbcall_command;
        /// <summary>
        /// Added third, so it describes the parameters argument, the two-row or two-column
        /// name/value grid that GetParameterForSelect reads.
        /// </summary>
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbcall_provider;
        /// <summary>
        /// Describes resultLocation; when it is omitted, output starts one row below the formula
        /// cell.
        /// </summary>
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbcall_range;
        /// <summary>
        /// Registered as CDATAUPDATE; its parameter descriptors are added in the order command,
        /// connection, provider, success, failed, as for insert and delete.
        /// </summary>
        private AddinExpress.MSO.ADXExcelFunctionDescriptor melmetroUpdate;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbUpdate_connection;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbUpdate_command;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbUpdate_provider;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbUpdate_success;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbUpdate_failed;
        private AddinExpress.MSO.ADXExcelFunctionDescriptor melmetroInsert;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbInsert_connection;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbInsert_command;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbInsert_provider;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbInsert_success;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbInsert_failed;
        private AddinExpress.MSO.ADXExcelFunctionDescriptor melmetroDelete;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbDelete_connection;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbDelete_command;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbDelete_provider;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbDelete_success;
        private AddinExpress.MSO.ADXExcelParameterDescriptor rsbDelete_failed;
        #endregion
   }
}
