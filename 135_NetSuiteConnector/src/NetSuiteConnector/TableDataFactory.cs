/*
 * Builds SearchRow instances as TableDataWrapper objects over a TableDataBuilder, with C(true) set
 * on each wrapper. Clone copies a row's builder with qq(source, true) into a new builder; it casts
 * its argument to TableDataWrapper, so any other SearchRow type throws InvalidCastException.
 */
namespace NetSuiteConnector

{

    class TableDataFactory

    {

        public static SearchRow CreateEmpty()

        {

            TableDataBuilder builder = new TableDataBuilder();

            TableDataWrapper wrapper = new TableDataWrapper(builder);

            wrapper.C(true);

            return wrapper;

        }



        public static SearchRow Clone(SearchRow row)

        {

            TableDataBuilder builder = new TableDataBuilder();

            TableDataBuilder source = ((TableDataWrapper)row).C();

            builder.qq(source, true);

            TableDataWrapper wrapper = new TableDataWrapper(builder);

            wrapper.C(true);

            return wrapper;

        }

    }

}
