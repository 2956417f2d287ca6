/*
 * Abstract contract for a source of user-defined views: UserViewsDataContext sets its schema when
 * the handler is added, lists its names by type, asks for their columns, checks IsEnabled and
 * forwards create, alter and drop view statements to it.
 */
namespace DataProvider
{
    internal abstract class UserViewHandler
    {
        public static readonly string TableType = "TABLES";
        public static readonly string ViewType = "VIEWS";

        public abstract void SetSchema(string a);

        public abstract string[] GetObjectNames(string a);

        public abstract ConnectionSettings5[] GetViewColumns(string a, string c, string d);

        public abstract QualifiedName Resolve(QualifiedName a, bool d);

        public abstract bool IsEnabled();

        public abstract bool CreateView(string a, SelectStatement d);

        public abstract bool AlterView(string a, SelectStatement d);

        public abstract bool DropView(string a);

        protected UserViewHandler()
        {
        }
    }
}
