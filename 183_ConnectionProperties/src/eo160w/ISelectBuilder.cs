/*
 * Contract for assembling a select. It exposes the distinct flag, level, dkl options, and the
 * columns, groups and orders, plus select collections per level. For a dyx collection it supplies
 * expressions, text and parameters, and it also binds parameters, maps table column names,
 * reorders by swapping two positions, and holds an offset and a limit. Build receives every input
 * in one call, including alias tables and a maximum row count.
 */
namespace eo160w
{
	internal interface ISelectBuilder
	{
		bool IsDistinct();

		deo<dyx> GetSelectCollections(int index);

		deo<dek> GetColumns();

		deo<dek> GetGroups();

		deo<dek> GetOrders();

		int GetLevel();

		dkl GetOptions();

		void Swap(int first, int second);

		dku<IExpression, dww> GetExpressions(dyx selectCollection, int tableFilter);

		string GetText(dyx value);

		deo<dnp> GetParameters(dyx selectCollection);

		void SetSelectCollections(int selectLevel, deo<dyx> selectCollections);

		void SetDeferred(bool notNow);

		void BindParameters(deo<dnp> parameters, dwn info);

		void MapColumns(dku<string, dkw> tableColumnNames, bool addCollections);

		void Build(bool addSelectCollections, bool notNow, deo<dyx> selectCollections, dwA<string, dnx> tableColumnNameAliases, dnx[] aliasTables, int maxRows);

		void SetOffset(int value);

		int GetOffset();

		void SetLimit(int value);

		int GetLimit();

		bool Contains(dyx selectCollection);
	}
}
