using System;
using System.Collections;
using System.Collections.Generic;
using AddinExpress.MSO;
using SecureStorage;
using XlCalculation = Microsoft.Office.Interop.Excel.XlCalculation;

namespace SelneVio
{
    partial class RSBUDFModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required by the Designer's COM-support
        /// </summary>
        public RSBUDFModule()
        {
            InitializeComponent();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required by designer support - do not modify
        /// the following method
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxExcelMelmeTroFunctionCategory = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
            this.melmetroCall = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.rsbcall_connection = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbcall_command = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbcall_provider = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbcall_range = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.melmetroUpdate = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.rsbUpdate_connection = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbUpdate_command = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbUpdate_provider = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbUpdate_success = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbUpdate_failed = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.melmetroInsert = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.rsbInsert_connection = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbInsert_command = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbInsert_provider = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbInsert_success = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbInsert_failed = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.melmetroDelete = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
            this.rsbDelete_connection = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbDelete_command = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbDelete_provider = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbDelete_success = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            this.rsbDelete_failed = new AddinExpress.MSO.ADXExcelParameterDescriptor(this.components);
            // 
            // adxExcelMelmeTroFunctionCategory
            // 
            this.adxExcelMelmeTroFunctionCategory.CategoryName = "EvdeFen";
            this.adxExcelMelmeTroFunctionCategory.FunctionDescriptors.Add(this.melmetroCall);
            this.adxExcelMelmeTroFunctionCategory.FunctionDescriptors.Add(this.melmetroUpdate);
            this.adxExcelMelmeTroFunctionCategory.FunctionDescriptors.Add(this.melmetroInsert);
            this.adxExcelMelmeTroFunctionCategory.FunctionDescriptors.Add(this.melmetroDelete);
            // 
            // melmetroCall
            // 
            this.melmetroCall.Description = global::SelneVio.TextResource.RSSBUSQUERYDescription;
            this.rsbcall_connection.Description = global::SelneVio.TextResource.ParamConnectionDescrition;
            this.rsbcall_command.Description = global::SelneVio.TextResource.ParamCommandDescription;
            this.rsbcall_provider.Description = global::SelneVio.TextResource.ParamProviderDescription;
            this.rsbcall_range.Description = global::SelneVio.TextResource.ParamRangeDescription;
            // melmetroUpdate
            // 
            this.melmetroUpdate.Description = global::SelneVio.TextResource.RSSBUSUPDATEDescription;
            this.rsbUpdate_connection.Description = global::SelneVio.TextResource.ParamConnectionDescrition;
            this.rsbUpdate_command.Description = global::SelneVio.TextResource.ParamCommandDescription;
            this.rsbUpdate_provider.Description = global::SelneVio.TextResource.ParamProviderDescription;
            this.rsbUpdate_success.Description = "The returned value if success.";
            this.rsbUpdate_failed.Description = "The returned value if failed.";
            // 
            // melmetroInsert
            // 
            this.melmetroInsert.Description = global::SelneVio.TextResource.RSSBUSINSERTDescription;
            this.rsbInsert_connection.Description = global::SelneVio.TextResource.ParamConnectionDescrition;
            this.rsbInsert_command.Description = global::SelneVio.TextResource.ParamCommandDescription;
            this.rsbInsert_provider.Description = global::SelneVio.TextResource.ParamProviderDescription;
            this.rsbInsert_success.Description = "The returned value if success.";
            this.rsbInsert_failed.Description = "The returned value if failed.";
            // 
            // melmetroDelete
            // 
            this.melmetroDelete.Description = global::SelneVio.TextResource.RSSBUSDELETEDescription;
            this.rsbDelete_connection.Description = global::SelneVio.TextResource.ParamConnectionDescrition;
            this.rsbDelete_command.Description = global::SelneVio.TextResource.ParamCommandDescription;
            this.rsbDelete_provider.Description = global::SelneVio.TextResource.ParamProviderDescription;
            this.rsbDelete_success.Description = "The returned value if success.";
            this.rsbDelete_failed.Description = "The returned value if failed.";
            // 
            // melmetroCall
            // 
            this.melmetroCall.FunctionName = "CDATAQUERY";
            this.melmetroCall.ParameterDescriptors.Add(this.rsbcall_command);
            this.melmetroCall.ParameterDescriptors.Add(this.rsbcall_connection);
            this.melmetroCall.ParameterDescriptors.Add(this.rsbcall_provider);
            this.melmetroCall.ParameterDescriptors.Add(this.rsbcall_range);
            // 
            // melmetroUpdate
            // 
            this.melmetroUpdate.FunctionName = "CDATAUPDATE";
            this.melmetroUpdate.ParameterDescriptors.Add(this.rsbUpdate_command);
            this.melmetroUpdate.ParameterDescriptors.Add(this.rsbUpdate_connection);
            this.melmetroUpdate.ParameterDescriptors.Add(this.rsbUpdate_provider);
            this.melmetroUpdate.ParameterDescriptors.Add(this.rsbUpdate_success);
            this.melmetroUpdate.ParameterDescriptors.Add(this.rsbUpdate_failed);
            // 
            // melmetroInsert
            // 
            this.melmetroInsert.FunctionName = "CDATAINSERT";
            this.melmetroInsert.ParameterDescriptors.Add(this.rsbInsert_command);
            this.melmetroInsert.ParameterDescriptors.Add(this.rsbInsert_connection);
            this.melmetroInsert.ParameterDescriptors.Add(this.rsbInsert_provider);
            this.melmetroInsert.ParameterDescriptors.Add(this.rsbInsert_success);
            this.melmetroInsert.ParameterDescriptors.Add(this.rsbInsert_failed);
            // 
            // melmetroDelete
            // 
            this.melmetroDelete.FunctionName = "CDATADELETE";
            this.melmetroDelete.ParameterDescriptors.Add(this.rsbDelete_command);
            this.melmetroDelete.ParameterDescriptors.Add(this.rsbDelete_connection);
            this.melmetroDelete.ParameterDescriptors.Add(this.rsbDelete_provider);
            this.melmetroDelete.ParameterDescriptors.Add(this.rsbDelete_success);
            this.melmetroDelete.ParameterDescriptors.Add(this.rsbDelete_failed);
            this.AddinName = "EvdeFen Excel Add-In Formula Engine";
        }
        #endregion
        #region Public methods
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        #endregion
        #region COM Registration Functions
        /// <summary>
        /// Required function for the registration of the add-in's xll-file
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
        public static void RegisterXLL(Type t)
        {
            AddinExpress.MSO.ADXXLLModule.RegisterXLLInternal(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
        public static new void UnregisterXLL(Type t)
        {
            AddinExpress.MSO.ADXXLLModule.UnregisterXLLInternal(t);
        }
        #endregion
        #region Public properties
        public Microsoft.Office.Interop.Excel._Application Application
        {
            get
            {
                return HostApplication as Microsoft.Office.Interop.Excel._Application;
            }
        }
        public static RSBUDFModule CurrentInstance
        {
            get
            {
                return AddinExpress.MSO.ADXXLLModule.CurrentInstance as RSBUDFModule;
            }
        }
        #endregion

        #region Public Class XLLContainer
        public static class XLLContainer
        {
            private static string prefixParameterName = "p";

            internal static RSBUDFModule Module
            {
                get
                {
                    return AddinExpress.MSO.ADXXLLModule.CurrentInstance as RSBUDFModule;
                }
            }
            /// <summary>
            /// Execute a query, command or stored procedure and output the result
            /// </summary>
            /// <param name="query">command text</param>
            /// <param name="connection">connection reference or connection string</param>
            /// <param name="parameters">parameter names and values</param>
            /// <param name="resultLocation">start cell of the output</param>
            /// <returns>common value</returns>
            public static Object CDATAQUERY(Object query,
                Object connection, Object parameters, Object resultLocation)
            {
                string methodName = "XLLContainer.CDATAQUERY  ERROR:";
                string A1StyleAddress = string.Empty;
                string queryString = string.Empty;
                string outputRange = string.Empty;
                string commandLocation = string.Empty;
                IWorkbook workbook = null;
                IWorksheet worksheet = null;
                IName namedRange = null;
                bool displayPageBreaks = false;
                IRange startCell;
                try
                {
                    ExcelAdapter.InitLocaleDateTimeFormat(Module.Application);

                    startCell = null;

                    if (Module.IsInFunctionWizard)
                    {
                        Log.Error(methodName + TextResource.CannotDisplayInFunctionWizard);
                        return "ERROR: "+TextResource.CannotDisplayInFunctionWizard;
                    }
                    ///获取公式在工作表中的位置 转换为A1格式
                    ADXExcelRef exRef = Module.CallWorksheetFunction(ADXExcelWorksheetFunction.xlfCaller) as ADXExcelRef;
                    if (exRef == null)
                    {
                        Log.Error(methodName + TextResource.CannotGetFormulaLocation);
                        return "ERROR: "+TextResource.CannotGetFormulaLocation;
                    }
                    commandLocation = exRef.ConvertToA1Style();

                    IRange callerCell = ExcelAdapter.GetRangeByAddress(Module.Application, commandLocation);
                    workbook = ExcelAdapter.GetActiveWorkbook(Module.Application);
                    worksheet = ExcelAdapter.GetWorksheet(Module.Application, commandLocation);
                    if (worksheet == null)
                    {
                        Log.Error(methodName + TextResource.CannotFindWorksheet);
                        return "ERROR: " + TextResource.CannotFindWorksheet;
                    }

                    displayPageBreaks = ExcelAdapter.GetDisplayPageBreaks(worksheet);
                    ExcelAdapter.SetDisplayPageBreaks(worksheet, false);

                    ///处理输出参数
                    if (resultLocation is System.Reflection.Missing)
                    {
                        ///如果结果输出为默认值则空 将起始输出位置设置为调用cdata函数位置的下一行
                        A1StyleAddress = ExcelAdapter.GetA1StyleAddress(callerCell.Row + 1, callerCell.Column);
                        startCell = ExcelAdapter.GetRangeByAddress(worksheet, A1StyleAddress);
                    }
                    else
                    {
                        outputRange = resultLocation as string;
                        if (string.IsNullOrEmpty(outputRange))
                        {
                            Log.Error(methodName + TextResource.InvalidDataLocationParameter);
                            return "ERROR: " + TextResource.InvalidDataLocationParameter;
                        }
                        else if (outputRange.Contains("!"))
                        {
                            Log.Error(methodName + TextResource.DataLocationContainsWorksheetName);
                            return "ERROR: "+TextResource.DataLocationContainsWorksheetName;
                        }
                        startCell = ExcelAdapter.GetRangeByAddress(worksheet, outputRange);
                        if (startCell == null)
                        {
                            Log.Error(methodName +" The startDataCell is null.");
                            return "ERROR: " + TextResource.InvalidDataLocationParameter;
                        }

                        if (startCell.Row == callerCell.Row && startCell.Column == callerCell.Column)
                        {
                            Log.Error(methodName + " The startDataCell is same as formula Cell.");
                            return "ERROR: " + TextResource.InvalidDataLocationParameter;
                        }
                    }

                    ///处理查询参数
                    if (query is System.Reflection.Missing||query==null)
                    {
                        Log.Error(methodName + TextResource.NotSetCommand);
                        return "ERROR: "+TextResource.NotSetCommand;
                    }
                    queryString = query as string;

                    string errorMessage = string.Empty;
                    //获取Connection的相关信息
                    ConnectionConfiguration config = GetConnectionConfiguration(connection, workbook, worksheet.Name, ref namedRange, ref errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Log.Error(methodName + errorMessage);
                        return "ERROR: " + errorMessage;
                    }


                    QueryBuilder parsedQuery = null;
                    try
                    {
                        parsedQuery = QueryParser.Parse(queryString).Statement;
                    }
                    catch
                    {
                        Log.Error(methodName + TextResource.InputSelectQuery);
                        return "ERROR: " + TextResource.InputSelectQuery;
                    }

                    ///处理QUERY,INSERT,UPDATE,DELETE中的参数列表。
                    string[] paramNames = null;
                    string[] paramValues = null;
                    GetParameterForSelect(parameters as Object[,], ref paramNames, ref paramValues, out errorMessage);

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Log.Error(methodName + errorMessage);
                        return "ERROR: " + errorMessage;
                    }
                    if (parsedQuery is QueryBuilder2)
                    {
                        ///Query
                        int returnRowCount = ProcessRefresh(workbook, worksheet, startCell, callerCell, config, queryString, paramNames, paramValues, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Log.Error(methodName + errorMessage);
                            return "ERROR: " + errorMessage;
                        }
                        return GetCommitValue((int)ActionBeforeCommit.Query, returnRowCount);
                    }
                    else if (parsedQuery is UpdateStatement || parsedQuery is InsertStatement || parsedQuery is DeleteStatement)
                    {

                        Hashtable outputValues = new Hashtable();
                        ADODataAdapter.CommitData(ref config, queryString, paramNames, paramValues, out outputValues, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Log.Error(methodName + errorMessage);
                            return "ERROR: " + errorMessage;
                        }
                        int action = 2;
                        if (parsedQuery is UpdateStatement)
                        {
                            action = (int)ActionBeforeCommit.Update;
                        }
                        else if (parsedQuery is InsertStatement)
                        {
                            action = (int)ActionBeforeCommit.Insert;
                        }
                        else if (parsedQuery is DeleteStatement)
                        {
                            action = (int)ActionBeforeCommit.Delete;
                        }
                        return GetCommitValue(action, 1);
                    }
                    else if (parsedQuery is StoredProcedureStatement)
                    {
                        if (parameters is System.Reflection.Missing || parameters == null || (parameters is string && String.Equals(parameters, string.Empty)))
                        {
                            GetParameterForStoredProcedure(parsedQuery as StoredProcedureStatement, out paramNames, out paramValues, out errorMessage);
                        }
                        System.Data.DataTable table=ADODataAdapter.CallStoredProcedure(ref config, ((StoredProcedureStatement)parsedQuery).keyword, paramNames, paramValues, out errorMessage);
                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Log.Error(methodName + errorMessage);
                            return "ERROR: " + errorMessage;
                        }
                        ApplyTableToWorksheet(table, workbook, worksheet, startCell.Row, startCell.Column);
                    }
                    else
                    {
                        Log.Error(methodName + TextResource.InputSelectQuery);
                        return "ERROR: " + TextResource.InputSelectQuery;
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(methodName + ex.ToString());
                    return "ERROR: " + TextResource.UnknownError;
                }
                finally
                {
                    ExcelAdapter.SetDisplayPageBreaks(worksheet, displayPageBreaks);
                    ExcelAdapter.Release(workbook);
                    ExcelAdapter.Release(worksheet);
                }
                return TextResource.FormulaExecuteSouccess;
            }

            #region EntryDefinition

            /// <summary>
            /// Execute command which provide commit for data
            /// </summary>
            /// <param name="data">data for commit</param>
            /// <param name="table">table name for commit</param>
            /// <param name="connection">connection reference or connection string</param>
            /// <param name="columnHeaders">column headers for commit</param>
            /// <returns>common value</returns>
            public static Object CDATAINSERT(Object data,
                Object table, Object connection, Object columnHeaders)
            {
                return CommitData(data, table, connection, columnHeaders, (int)ActionBeforeCommit.Insert);
            }

            /// <summary>
            /// Execute update command which provide commit for data
            /// </summary>
            /// <param name="data">data for commit</param>
            /// <param name="table">table name for commit</param>
            /// <param name="connection">connection reference or connection string</param>
            /// <param name="columnHeaders">column headers for commit</param>
            /// <returns>common value</returns>
            public static Object CDATAUPDATE(Object data,
                Object table, Object connection, Object columnHeaders)
            {
                return CommitData(data, table, connection, columnHeaders, (int)ActionBeforeCommit.Update);
            }

            /// <summary>
            /// Execute delete command which provide commit for data
            /// </summary>
            /// <param name="data">data for commit</param>
            /// <param name="table">table name for commit</param>
            /// <param name="connection">connection reference or connection string</param>
            /// <param name="columnHeaders">column headers for commit</param>
            /// <returns>common value</returns>
            public static Object CDATADELETE(Object data,
                Object table, Object connection, Object columnHeaders)
            {
                return CommitData(data, table, connection, columnHeaders, (int)ActionBeforeCommit.Delete);
            }

            #endregion

            private static int ProcessRefresh(IWorkbook workbook, IWorksheet worksheet, IRange startDataCell, IRange caller,
                ConnectionConfiguration connection, 
                string queryString, string[] paramNames, string[] paramValues,
                out string errorMessage)
            {
                try
                {
                    Log.Debug("XLLContainer.ProcessRefresh  Process refresh action");

                    string addressKey = worksheet.Name.Replace(" ","")+"A" + caller.Row.ToString() + "A" + caller.Column.ToString();
                    int rowIndex = startDataCell.Row;
                    int startRowIndex = rowIndex;
                    int startColumnIndex = startDataCell.Column;
                    string eventCallBackErrorMessage = string.Empty;
                    object[,] values = null;
                    string[] columnNameArray = null;
                    Type[] columnTypeArray = null;

                    IName rangeName = ExcelAdapter.GetFormulaRange(workbook, addressKey);
                    ///Remove all values and names before refresh.
                    if (rangeName != null)
                    {
                        if (!string.IsNullOrEmpty(rangeName.RefersToR1C1) && !rangeName.RefersToR1C1.Contains("#REF!"))
                        {
                            ExcelAdapter.ClearContent(worksheet, rangeName.RefersToRange);
                        }
                        else
                        {
                            ExcelAdapter.DeleteNameRange(workbook, rangeName);
                        }
                    }


                    ///Get the data and write to the sheet at the same time.
                    System.Data.DataTable dataTable = ADODataAdapter.GetData(ref connection, queryString,
                                                                new System.EventHandler<System.Data.DataRowChangeEventArgs>(
                                                                    (sender, e) =>
                                                                    {
                                                                        try
                                                                        {
                                                                            if (!string.IsNullOrEmpty(eventCallBackErrorMessage))
                                                                            {
                                                                                return;
                                                                            }
                                                                            ///根据是否是每10的乘方倍数来应用格式
                                                                            int currentRowCount = GetCurrentRowCount(startRowIndex, rowIndex);
                                                                            if (currentRowCount % 10 == 1)
                                                                            {
                                                                                int count = 10;
                                                                                while (currentRowCount / count >= 10)
                                                                                {
                                                                                    count *= 10;
                                                                                }
                                                                                if (currentRowCount % count == 1)
                                                                                {
                                                                                    IRange applyRange = ExcelAdapter.GetRangeByAddress(worksheet,
                                                                                        rowIndex,
                                                                                        startColumnIndex, startRowIndex + (currentRowCount / count + 1) * count,
                                                                                        columnNameArray.Length + startColumnIndex - 1);
                                                                                    Log.Debug("XLLContainer.ProcessRefresh  currentRowCount: " + currentRowCount);
                                                                                    ExcelAdapter.ApplyFormatToRange(worksheet, columnNameArray,
                                                                                                columnTypeArray, applyRange);
                                                                                }
                                                                            }

                                                                            ///行数不大于100时逐行写入，大于100时每100行使用一个新数组
                                                                            if (currentRowCount <= 100 || ((currentRowCount / 100 >= 1) && currentRowCount % 100 == 1))
                                                                            {
                                                                                ///总行数不大于100时数组为1行，大于100时为100行
                                                                                int arrayRowCount = currentRowCount <= 100 ? 1 : 100;
                                                                                values = new object[arrayRowCount, columnNameArray.Length];
                                                                            }

                                                                            int arrayRowIndex = currentRowCount <= 100 ? 0 : (currentRowCount - 1) % 100;
                                                                            int arrayColumnIndex;
                                                                            /// 将数据写入数组

                                                                            for (arrayColumnIndex = 0; arrayColumnIndex < values.GetLength(1); arrayColumnIndex++)
                                                                            {
                                                                                if (!string.IsNullOrEmpty(columnNameArray[arrayColumnIndex]) && e.Row.Table.Columns.Contains(columnNameArray[arrayColumnIndex]))
                                                                                {
                                                                                    values[arrayRowIndex, arrayColumnIndex] = GetDisplayValue(e.Row[columnNameArray[arrayColumnIndex]]);
                                                                                }
                                                                            }


                                                                            ///行数不大于100或能被100整除的时候 数组写入SHEET表
                                                                            if (currentRowCount <= 100 || ((currentRowCount / 100 >= 1) && (currentRowCount % 100 == 0)))
                                                                            {
                                                                                if (Module.Application.Calculation == XlCalculation.xlCalculationAutomatic)
                                                                                {
                                                                                    FillMutilRow(workbook, worksheet, startRowIndex, startColumnIndex, rowIndex, values);
                                                                                }
                                                                                values = null;
                                                                            }

                                                                            rowIndex++;
                                                                        }
                                                                        catch (Exception ex)
                                                                        {
                                                                            eventCallBackErrorMessage = ex.Message;
                                                                        }

                                                                    }),
                                                                    new System.EventHandler<System.Data.DataTableClearEventArgs>(
                                                                        (sender, e) =>
                                                                        {
                                                                            try
                                                                            {
                                                                                if (!string.IsNullOrEmpty(eventCallBackErrorMessage))
                                                                                {
                                                                                    return;
                                                                                }
                                                                                ///Output column header value to worksheet at the first time.
                                                                                string primaryKeyColumn = string.Empty;
                                                                                columnNameArray = new string[e.Table.Rows.Count];
                                                                                columnTypeArray = new Type[e.Table.Rows.Count];
                                                                                for (int i = 0; i < e.Table.Rows.Count; i++)
                                                                                {
                                                                                    if (e.Table.Rows[i]["IsKey"].ToString().ToUpper() == "TRUE" && string.IsNullOrEmpty(primaryKeyColumn))
                                                                                    {
                                                                                        /// If set the primary key the colum name will move to first column.
                                                                                        primaryKeyColumn = e.Table.Rows[i]["ColumnName"] as string;
                                                                                        columnNameArray[i] = columnNameArray[0];
                                                                                        columnTypeArray[i] = columnTypeArray[0];
                                                                                        columnNameArray[0] = e.Table.Rows[i]["ColumnName"] as string;
                                                                                        columnTypeArray[0] = e.Table.Rows[i]["DataType"] as Type;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        columnNameArray[i] = e.Table.Rows[i]["ColumnName"] as string;
                                                                                        columnTypeArray[i] = e.Table.Rows[i]["DataType"] as Type;
                                                                                    }
                                                                                }

                                                                                if (Module.Application.Calculation == XlCalculation.xlCalculationAutomatic)
                                                                                {
                                                                                    ExcelAdapter.SetRow(workbook, worksheet, rowIndex, startColumnIndex, columnNameArray, false, false);
                                                                                }
                                                                                rowIndex++;
                                                                            }
                                                                            catch (Exception ex)
                                                                            {
                                                                                eventCallBackErrorMessage = ex.Message;
                                                                            }
                                                                        }), new EventHandler((sender, e) =>
                                                                        {
                                                                            FillMutilRow(workbook, worksheet, startRowIndex, startColumnIndex, rowIndex, values);
                                                                            rowIndex = startRowIndex;
                                                                        }),
                                                                      paramNames, paramValues,
                                                                      out errorMessage);

                    if (dataTable == null || !string.IsNullOrEmpty(errorMessage) || !string.IsNullOrEmpty(eventCallBackErrorMessage))
                    {
                        Log.Error("XLLContainer.ProcessRefresh  Refresh ERROR: " + (string.IsNullOrEmpty(errorMessage) ? eventCallBackErrorMessage : errorMessage));
                        errorMessage = string.IsNullOrEmpty(errorMessage) ? eventCallBackErrorMessage : errorMessage;
                        return 0;
                    }

                    IRange currentRange = null;
                    if (dataTable.Rows.Count > 0)
                    {
                        currentRange = ExcelAdapter.GetRangeByAddress(worksheet, startRowIndex, startColumnIndex, dataTable.Rows.Count + startRowIndex, columnNameArray.Length + startColumnIndex - 1);
                    }
                    else
                    {
                        currentRange = ExcelAdapter.GetRangeByAddress(worksheet, startRowIndex, startColumnIndex, startRowIndex + 1, columnNameArray.Length + startColumnIndex - 1);
                    }

                    ExcelAdapter.SetFormulaRange(workbook, worksheet, currentRange, addressKey);

                    return dataTable.Rows.Count;

                }
                catch (Exception ex)
                {
                    Log.Error("XLLContainer.ProcessRefresh  Common ERROR: " + ex.ToString());
                    errorMessage = ex.Message;
                }
                return 0;
            }

            private static void FillMutilRow(IWorkbook workbook, IWorksheet worksheet, int startRowIndex, int startColumnIndex, int rowIndex, object[,] values)
            {
                if (values != null)
                {
                    /// calculate the count of rows which wait to output
                    int currentRowCount = GetCurrentRowCount(startRowIndex, rowIndex);
                    /// calculate the RowCount wait to commit and the beginning of range in worksheet
                    int beginRowIndex = rowIndex;
                    if (currentRowCount / 100 >= 1 && currentRowCount != 100)
                    {
                        ///如果输出的行数大于100，那么除开第一次输入的其余行数需要规为100对应开始输入情况
                        beginRowIndex = startRowIndex + 1 + (((currentRowCount - 1) / 100) * 100);
                    }
                    ExcelAdapter.SetMutilRow(workbook, worksheet, beginRowIndex, startColumnIndex, values, false, false, false);
                }
            }

            private static int GetCurrentRowCount(int startRowIndex, int rowIndex)
            {
                int rowCount = rowIndex-startRowIndex;
                
                return rowCount;
            }

            /// <summary>
            /// Commit data to data source
            /// </summary>
            /// <param name="data">data need commit</param>
            /// <param name="table">table name for commit</param>
            /// <param name="connection">connection or connection string</param>
            /// <param name="columnHeaders">column headers</param>
            /// <param name="action">commit action</param>
            /// <returns>common value</returns>
            private static Object CommitData(Object data, Object table,
                Object connection, Object columnHeaders, int action)
            {
                string methodName = "XLLContainer.CommitData  ERROR:";
                string A1StyleAddress = string.Empty;
                IWorkbook workbook = null;
                IWorksheet worksheet = null;
                bool displayPageBreaks = false;
                IName namedRange = null;
                try
                {
                    ExcelAdapter.InitLocaleDateTimeFormat(Module.Application);

                    /// 首先确定使用该函数的单元格位置，数据表和连接信息需要获取
                    IRange callerCell = null;

                    if (Module.IsInFunctionWizard)
                    {
                        Log.Error(methodName + TextResource.CannotDisplayInFunctionWizard);
                        return "ERROR: " + TextResource.CannotDisplayInFunctionWizard;
                    }
                    ///获取公式在工作表中的位置 转换为A1格式
                    ADXExcelRef exRef = Module.CallWorksheetFunction(ADXExcelWorksheetFunction.xlfCaller) as ADXExcelRef;
                    if (exRef == null)
                    {
                        Log.Error(methodName + TextResource.CannotGetFormulaLocation);
                        return "ERROR: " + TextResource.CannotGetFormulaLocation;
                    }
                    A1StyleAddress = exRef.ConvertToA1Style();

                    callerCell = ExcelAdapter.GetRangeByAddress(Module.Application, A1StyleAddress);
                    workbook = ExcelAdapter.GetActiveWorkbook(Module.Application);
                    worksheet = ExcelAdapter.GetWorksheet(Module.Application, A1StyleAddress);
                    if (worksheet == null)
                    {
                        Log.Error(methodName + TextResource.CannotFindWorksheet);
                        return "ERROR: " + TextResource.CannotFindWorksheet;
                    }

                    displayPageBreaks = ExcelAdapter.GetDisplayPageBreaks(worksheet);
                    ExcelAdapter.SetDisplayPageBreaks(worksheet, false);

                    string errorMessage = string.Empty;

                    ConnectionConfiguration config = GetConnectionConfiguration(connection, workbook, worksheet.Name, ref namedRange, ref errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        Log.Error(methodName + errorMessage);
                        return "ERROR: " + errorMessage;
                    }

                    string[][] paramNames = null;
                    string[][] paramValues = null;

                    System.Data.DataTable commitDataTable = GetCommitDataTable(data, columnHeaders);

                    GetCommitParameters(commitDataTable, out paramNames, out paramValues);
                    if (paramNames == null)
                    {
                        Log.Error("XLLContainer.CommitData  " + TextResource.IncorrectDataParameter);
                        return "ERROR: " + TextResource.IncorrectDataParameter;
                    }

                    string queryString = GetQueryString(action, commitDataTable, GetCommitTableName(table, workbook, namedRange == null ? "" : namedRange.Name),
                    ADODataAdapter.GetIdentifierOpenQuote(config),
                    ADODataAdapter.GetIdentifierCloseQuote(config));

                    Hashtable outputValues = null;
                    for (int i = 0; i < paramNames.Length; i++)
                    {
                        ADODataAdapter.CommitData(ref config, queryString, paramNames[i], paramValues[i], out outputValues, out errorMessage);

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            Log.Error(methodName + errorMessage);
                            return "ERROR: " + errorMessage;
                        }
                    }

                    return GetCommitValue(action, paramNames.Length);

                }
                catch (Exception ex)
                {
                    Log.Error(methodName + ex.ToString());
                    return "ERROR: " + ex.Message;
                }
                finally
                {
                    ExcelAdapter.SetDisplayPageBreaks(worksheet, displayPageBreaks);
                    ExcelAdapter.Release(workbook);
                    ExcelAdapter.Release(worksheet);
                }
            }


            private static string GetProviderName(ref string connectionString)
            {
                string providerName = "";
                string exp = @"(PROVIDER\s*=\s*)(\w*);";
                string exp2 = @"(PROVIDER\s*=\s*)(\w*)$";
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(exp);
                System.Text.RegularExpressions.Match match;
                if (reg.IsMatch(connectionString.ToUpper()))
                {
                    match = reg.Match(connectionString.ToUpper());
                    providerName = connectionString.Substring(match.Groups[2].Index, match.Groups[2].Length);
                    connectionString = connectionString.Remove(match.Groups[0].Index, match.Groups[0].Length);
                }
                else
                {
                    reg = new System.Text.RegularExpressions.Regex(exp2);
                    if (reg.IsMatch(connectionString.ToUpper()))
                    {
                        match = reg.Match(connectionString.ToUpper());
                        if (match != null)
                        {
                            providerName = connectionString.Substring(match.Groups[2].Index, match.Groups[2].Length);
                            connectionString = connectionString.Remove(match.Groups[0].Index, match.Groups[0].Length);
                        }
                    }
                }

                return providerName;
            }

            /// <summary>
            /// Get data table from select action for commit action
            /// </summary>
            /// <param name="data">data</param>
            /// <param name="columnHeaders">column headers</param>
            /// <returns>data table</returns>
            private static System.Data.DataTable GetCommitDataTable(Object data, Object columnHeaders)
            {
                Object[,] dataArray = null;
                Object[,] columnHeaderArray = null;
                if (data is Object[,])
                {
                    dataArray = data as Object[,];
                }
                else if (data != null)
                {
                    dataArray = new Object[1, 1];
                    dataArray[0, 0] = ExcelAdapter.ConvertValueWithTypeForCommit(data, null);
                }
                else
                {
                    throw new Exception(TextResource.IncorrectDataParameter);
                }
                bool columnHeadersMatched = (columnHeaders == null || columnHeaders.Equals(Type.Missing));
                System.Data.DataTable table = new System.Data.DataTable();
                int columnCount = 0;
                bool headerIsColumn = false;
                if (columnHeadersMatched)
                {
                    if (dataArray.GetLength(0) == 1)
                    {
                        throw new Exception(TextResource.PleaseSelectMoreThanOneRow);
                    }
                    columnCount = dataArray.GetLength(1);
                    for (int i = 0; i < columnCount; i++)
                    {
                        object columnName = dataArray[0, i];
                        if (string.IsNullOrEmpty(columnName as string))
                        {
                            throw new Exception(TextResource.ParameterNameNotValid);
                        }
                        table.Columns.Add(columnName as string);
                    }
                }
                else
                {
                    if (columnHeaders is string)
                    {
                        columnHeaderArray = new Object[1, 1];
                        columnHeaderArray[0, 0] = columnHeaders as string;
                    }
                    else if (columnHeaders is Object[,])
                    {
                        columnHeaderArray = columnHeaders as Object[,];
                    }
                    else
                    {
                        throw new Exception(TextResource.IncorrectColumnHeadersParameter);
                    }
                    if (columnHeaderArray.GetLength(0) == 1)
                    {
                        columnCount = columnHeaderArray.GetLength(1);
                        headerIsColumn = false;
                    }
                    else if (columnHeaderArray.GetLength(1) == 1)
                    {
                        columnCount = columnHeaderArray.GetLength(0);
                        headerIsColumn = true;
                    }
                    if (columnHeaderArray.GetLength(1) > 1 && columnHeaderArray.GetLength(0) > 1)
                    {
                        throw new Exception(TextResource.SelectOneRowOrColumnForColumnHeaders);
                    }
                    int dataColumnCount = headerIsColumn ? dataArray.GetLength(0) : dataArray.GetLength(1);
                    if (dataColumnCount != columnCount)
                    {
                        throw new Exception(TextResource.DataColumnIsNotEqualWithColumnHeaders);
                    }
                    bool headersEqual = true;
                    for (int i = 0; i < columnCount; i++)
                    {
                        object columnName = headerIsColumn ? columnHeaderArray[i, 0] : columnHeaderArray[0, i];
                        object dataColumnName = headerIsColumn ? dataArray[i, 0] : dataArray[0, i];
                        if (string.IsNullOrEmpty(columnName as string))
                        {
                            throw new Exception(TextResource.ParameterNameNotValid);
                        }
                        if (headersEqual)
                        {
                            headersEqual = (columnName as string).Equals(dataColumnName as string);
                        }
                        table.Columns.Add(columnName as string);
                    }
                    /// if column headers equals data column name, the first row is column name, won't be commit.
                    /// Or the first row will be commit in data page.
                    columnHeadersMatched = headersEqual;
                }

                int rowCount = headerIsColumn ? dataArray.GetLength(1) : dataArray.GetLength(0);
                for (int j = columnHeadersMatched ? 1 : 0; j < rowCount; j++)
                {
                    System.Data.DataRow dataRow = table.NewRow();
                    for (int i = 0; i < columnCount; i++)
                    {
                        dataRow[i] = (Object)ExcelAdapter.ConvertValueWithTypeForCommit(headerIsColumn ?
                            dataArray[i, j] : dataArray[j, i], null);
                    }
                    table.Rows.Add(dataRow);
                }

                return table;
            }

            private static string
                GetQueryString(int action, System.Data.DataTable data, string table, string openQuote, string closeQuote)
            {
                string tableNameInStatement = ExcelAdapter.QuoteTableName(table, openQuote, closeQuote);
                System.Text.StringBuilder queryString = new System.Text.StringBuilder();
                if (action.Equals((int)ActionBeforeCommit.Insert))
                {
                    queryString.Append("INSERT INTO " + tableNameInStatement);
                    string column = "";
                    string paramNames = "";
                    for (int i = 0; i < data.Columns.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(column))
                        {
                            column += ",";
                            paramNames += ",";
                        }
                        column += data.Columns[i].ColumnName;
                        paramNames += "@" + prefixParameterName + i.ToString();
                    }
                    if (column.Equals(","))
                    {
                        throw new Exception(TextResource.CheckColumnHeadersParameter);
                    }
                    queryString.Append("(" + column + ") VALUES (" + paramNames + ")");
                }
                else if (action.Equals((int)ActionBeforeCommit.Update))
                {
                    queryString.Append("UPDATE " + tableNameInStatement + " SET ");
                    /// 如果数据集大于等于2列，那么第1列默认是过滤用的主键字段，其余
                    int assignmentNums = 0;
                    for (int i = 1; i < data.Columns.Count; i++)
                    {
                        if (assignmentNums != 0)
                        {
                            queryString.Append(",");
                        }
                        assignmentNums++;
                        queryString.Append(data.Columns[i].ColumnName + "=@" + prefixParameterName + i.ToString());
                    }
                    if (assignmentNums == 0)
                    {
                        throw new Exception(TextResource.CheckColumnHeadersParameter);
                    }
                    queryString.Append(" WHERE " + data.Columns[0].ColumnName + "=@" + prefixParameterName + "0");
                }
                else if (action.Equals((int)ActionBeforeCommit.Delete))
                {
                    queryString.Append("DELETE FROM " + tableNameInStatement);
                    queryString.Append(" WHERE " + data.Columns[0].ColumnName + "=@" + prefixParameterName + "0");
                }
                return queryString.ToString();
            }

            /// <summary>
            /// Get parameter names and values from data table. And the primary key should always be the first one.
            /// </summary>
            /// <param name="data">source datatable</param>
            /// <param name="paramNames">parameter names</param>
            /// <param name="paramValues">parameter values</param>
            private static void GetCommitParameters(System.Data.DataTable data, out string[][] paramNames, out string[][] paramValues)
            {
                int rowCount = data.Rows.Count;
                int columnCount = data.Columns.Count;
                paramNames = new string[rowCount][];
                paramValues = new string[rowCount][];
                for (int i = 0; i < rowCount; i++)
                {
                    paramNames[i] = new string[columnCount];
                    paramValues[i] = new string[columnCount];
                    for (int j = 0; j < columnCount; j++)
                    {
                        paramNames[i][j] = prefixParameterName + j.ToString();
                        paramValues[i][j] = data.Rows[i][j] as string;
                    }
                }
            }

            /// <summary>
            /// Get connection configuration from the connection argument or the worksheet's named range.
            /// </summary>
            /// <param name="workbook">current workbook</param>
            /// <param name="worksheetName">Name of the worksheet where contains the connection.</param>
            /// <param name="nameRange">名称范围.</param>
            /// <param name="errorMessage">The error message about connection string.</param>
            /// <returns>Connection configuration is used to connect to database.</returns>
            private static ConnectionConfiguration GetConnectionConfiguration(Object connection, IWorkbook workbook,
                string worksheetName, ref IName nameRange, ref string errorMessage)
            {
                ConnectionConfiguration config = null;
                if (connection is System.Reflection.Missing || connection==null || connection.Equals(ADXExcelError.xlErrorName))
                {
                    nameRange = ExcelAdapter.GetNameRange(workbook, worksheetName);
                    if (nameRange == null)
                    {
                        Log.Error("XLLContainer.GetConnectionConfiguration  ERROR:" + TextResource.NotSetConnection);
                        errorMessage = TextResource.NotSetConnection;
                        return config;
                    }
                    config = ConnectionConfiguration.GetConnection(ExcelAdapter.GetConnectionNameFromNameRange(nameRange));
                    if (config == null)
                    {
                        Log.Error("XLLContainer.GetConnectionConfiguration  ERROR:" + TextResource.NotSetConnection);
                        errorMessage = TextResource.NotSetConnection;
                        return config;
                    }
                }
                else
                {
                    string conn = connection as string;
                    string providerName = GetProviderName(ref conn);
                    if (string.IsNullOrEmpty(providerName))
                    {
                        config = ConnectionConfiguration.GetConnection(conn);
                        if (config == null)
                        {
                            Log.Error("XLLContainer.GetConnectionConfiguration  ERROR:" + TextResource.InvalidConnectionName);
                            errorMessage = TextResource.InvalidConnectionName;
                            return config;
                        }
                    }
                    else
                    {
                        config = new ConnectionConfiguration("TempConnectionName", "SelneVio." + providerName, conn, false, false, false, string.Empty);
                    }
                }
                return config;
            }

            /// <summary>
            /// 获取提交的表名  
            /// </summary>
            private static string GetCommitTableName(Object table, IWorkbook workbook, string nameRangeName)
            {
                string selectQuery;
                if (table is string)
                {
                    return table as string;
                }
                if (string.IsNullOrEmpty(nameRangeName))
                {
                    throw new Exception(TextResource.CannotGetTableName);
                }
                selectQuery = "";
                IWorksheet worksheet = ExcelAdapter.GetShadowDataWorkSheet(workbook, nameRangeName, false);
                if (worksheet != null)
                {
                    selectQuery = ExcelAdapter.GetQueryString(worksheet);
                }
                if (string.IsNullOrEmpty(selectQuery))
                {
                    throw new Exception(TextResource.CannotGetTableName);
                }
                else
                {
                    QueryBuilder parsedQuery = QueryParser.Parse(selectQuery).Statement;
                    if (parsedQuery is QueryBuilder2)
                    {
                        return (parsedQuery as QueryBuilder2).keyword;
                    }
                }

                throw new Exception(TextResource.CannotGetTableName);
            }


            /// <summary>
            /// Get parameter for select
            /// </summary>
            private static void GetParameterForSelect(Object[,] array, ref string[] paramNames, ref string[] paramValues, out string errorMessage)
            {
                errorMessage = "";
                if (array != null)
                {
                    bool rowIndicate = false;
                    int rowLength = array.GetLength(0);
                    int columnLength = array.GetLength(1);
                    if (rowLength == 2)
                    {
                        rowIndicate = false;
                    }
                    else if (columnLength == 2)
                    {
                        rowIndicate = true;
                    }
                    else
                    {
                        errorMessage = TextResource.IncorrectParameterSelection;
                        return;
                    }

                    paramNames = new string[(rowIndicate ? rowLength : columnLength)];
                    paramValues = new string[(rowIndicate ? rowLength : columnLength)];
                    for (int i = 0; i < (rowIndicate ? rowLength : columnLength); i++)
                    {
                        paramNames[i] = (rowIndicate ? array[i, 0] : array[0, i]) as string;
                        if (string.IsNullOrEmpty(paramNames[i]))
                        {
                            errorMessage = TextResource.ParameterNameNotValid;
                            return;
                        }
                        paramValues[i] = ExcelAdapter.ConvertValueWithTypeForCommit(rowIndicate ? array[i, 1] : array[1, i], null);
                    }
                }
                else
                {
                    paramNames = new string[0];
                    paramValues = new string[0];
                }

            }

            /// <summary>
            /// Get parameter for store procedure
            /// </summary>
            private static void GetParameterForStoredProcedure(StoredProcedureStatement statement, out string[] paramNames, out string[] paramValues, out string errorMessage)
            {
                errorMessage = "";
                List<string> paramNameList = new List<string>();
                List<string> paramValueList = new List<string>();
                for (int i = 0; i < statement.selectItems.Count; i++)
                {
                    paramNameList.Add(statement.selectItems[i].Name);
                    paramValueList.Add(statement.selectItems[i].Value + "");
                }
                paramNames = paramNameList.ToArray();
                paramValues = paramValueList.ToArray();
            }

            private static void ApplyTableToWorksheet(System.Data.DataTable table, IWorkbook workbook, IWorksheet worksheet, int rowIndex, int columnIndex)
            {
                if (table == null || table.Rows.Count == 0)
                {
                    return;
                }
                string[] columnNameArray = new string[table.Columns.Count];
                Type[] columnTypeArray = new Type[table.Columns.Count];
                int rows = table.Rows.Count;
                int columns = table.Columns.Count;
                object[,] displayValue = new object[rows, columns];

                for (int i = 0; i < table.Columns.Count; i++)
                {
                    columnNameArray[i] = table.Columns[i].ColumnName;
                    columnTypeArray[i] = table.Columns[i].DataType;
                }
                ExcelAdapter.SetRow(workbook, worksheet, rowIndex, columnIndex, columnNameArray, false, false);
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < columns; j++)
                    {
                        displayValue[i, j] = GetDisplayValue(table.Rows[i][j]);
                    }
                }
                IRange range = ExcelAdapter.GetRangeByAddress(worksheet, rowIndex + 1, columnIndex, rowIndex + rows, columnIndex + columns - 1);
                ExcelAdapter.ApplyFormatToRange(worksheet, columnNameArray, columnTypeArray, range);
                FillMutilRow(workbook, worksheet, rowIndex + 1, columnIndex, rowIndex + 1, displayValue);
            }

            private static string GetCommitValue(int action, int rowCount)
            {
                bool mRows = rowCount > 1;
                switch (action)
                {
                    case (int)ActionBeforeCommit.Delete:
                        {
                            return mRows ? string.Format(TextResource.DeleteRowsFormat, rowCount) : string.Format(TextResource.DeleteRowFormat, rowCount);
                        }
                    case (int)ActionBeforeCommit.Insert:
                        {
                            return mRows ? string.Format(TextResource.InsertRowsFormat, rowCount) : string.Format(TextResource.InsertRowFormat, rowCount);
                        }
                    case (int)ActionBeforeCommit.Update:
                        {
                            return mRows ? string.Format(TextResource.UpdateRowsFormat, rowCount) : string.Format(TextResource.UpdateRowFormat, rowCount);
                        }
                    case (int)ActionBeforeCommit.Query:
                        {
                            return mRows ? string.Format(TextResource.ReturnRowsFormat, rowCount) : string.Format(TextResource.ReturnRowFormat, rowCount);
                        }
                    default:
                        {
                            return string.Empty;
                        }
                }

            }

            private static object GetDisplayValue(object value)
            {
                if (value is string && (value as string).Length > 8192)
                {
                    return (value as string).Substring(0, 8192 - TextResource.MaxLengthInformation.Length) + TextResource.MaxLengthInformation;
                }
                else
                {
                    return value;
                }
            }
        }
        #endregion
    }
}
