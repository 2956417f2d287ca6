using System;
using System.Collections;
using System.Collections.Generic;

namespace AccessDataProvider {
    /// <summary>
    /// Represents an open database as an enumerable of tables. It gives access to the file path,
    /// options, relations, entities and parameter sets, and to settings such as time zone, sort
    /// order, index mode, auto-commit, case sensitivity and locale, plus the error handler,
    /// identifier mapper, converter provider and linked data sets.
    /// </summary>
    internal interface IDataSet : IEnumerable<IResultRow>, IEnumerable, IUpdateHook, IDisposeHook {
        DatabaseFilePath GetFilePath();
        ITextWriter GetTextWriter();
        bool IsReadOnly();

        /// <summary>
        /// The parameterless GetTableNames sits beside an overload whose includeSystem flag decides
        /// whether system tables are listed.
        /// </summary>
        ResultList<string[]> GetTableNames(bool includeSystem);

        ResultList<string[]> GetTableNames();
        RowCursor<IResultRow> GetCursor();
        DatabaseOptions GetOptions();
        /// <summary>
        /// FindTable's throwIfMissing chooses whether an absent name raises; GetTable takes the
        /// name alone.
        /// </summary>
        IResultRow FindTable(string name, bool throwIfMissing);

        /// <summary>
        /// GetRelations narrows to a table pair or to one table; GetAllRelations and
        /// GetSystemRelations return wider lists.
        /// </summary>
        ResultList<IDataRelation> GetRelations(
            IResultRow primaryTable, IResultRow foreignTable
        );

        ResultList<IDataRelation> GetRelations(IResultRow table);
        ResultList<IDataRelation> GetAllRelations();
        ResultList<IDataRelation> GetSystemRelations();
        ResultList<IEntityBase> GetEntities();
        IResultRow GetTable(string name);

        IParameterList GetParameters();
        IParameterList GetQueryParameters();

        IParameterList GetGlobalParameters();
        string GetVersion();
        void SetProperty(
            string name, string value, string type
        );

        /// <summary>
        /// Release and OnUpdate also appear in IDisposeHook and IUpdateHook, so a single public
        /// method satisfies both declarations.
        /// </summary>
        void Release();
        void OnUpdate();
        ErrorHandler GetErrorHandler();
        void SetErrorHandler(ErrorHandler handler);
        IIdentifierMapper GetIdentifierMapper();
        void SetIdentifierMapper(IIdentifierMapper mapper);

        /// <summary>
        /// Linked data sets are keyed by string name.
        /// </summary>
        IDictionary<string, IDataSet> GetLinkedDataSets();

        bool ContainsTable(IResultRow table);
        TimeZone GetTimeZone();
        void SetTimeZone(TimeZone timeZone);
        SortOrder GetSortOrder();
        void SetSortOrder(SortOrder order);
        IndexMode GetIndexMode();
        void SetIndexMode(IndexMode mode);

        /// <summary>
        /// SetAutoCommit and SetCaseSensitive take bool? but their getters return bool, so an
        /// implementation must turn null into a concrete value.
        /// </summary>
        bool GetAutoCommit();
        void SetAutoCommit(bool? enabled);

        bool GetCaseSensitive();
        void SetCaseSensitive(bool? enabled);
        IConverterProvider GetConverterProvider();
        void SetConverterProvider(IConverterProvider provider);

        IDatabaseInfo GetDatabaseInfo();
        void SetLocale(string locale);
    }
}
