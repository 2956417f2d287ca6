/*
 * Base for the operations. Initialize stores the context, builds RequestProperties from it,
 * applies the context's inputs, and then applies the mapped connection settings. Subclasses call
 * it first in Execute, because Context and RequestProperties start null.
 */
namespace AmazonSimpleDbProvider {
    internal class OperationBase {
        protected internal RowBuffer Parameters = new RowBuffer();

        protected internal IRequestContext Context = null;

        protected internal IQueryState RequestProperties = null;

        protected internal IQueryState ConnectionProperties = null;

        protected internal void Initialize(IRequestContext context) {
            Context = context;
            RequestProperties = context.ki();
            StringUtil.oo(context.nZ(), RequestProperties, false);
            ConnectionSettingsMapper.MapConnectionSettings(context, RequestProperties);
        }
    }
}
