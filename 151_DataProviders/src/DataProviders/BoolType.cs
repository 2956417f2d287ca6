/*
 * Field type for boolean columns: it builds a BoolBuilder bound to the field's schema table and
 * maps a metadata version to a fixed number.
 */
namespace DataProviders
{
    internal class BoolType : FieldType
    {
        public BoolType(FieldTable a) : base(a)
        {
        }

        public override ArrayBuilder CreateBuilder()
        {
            ArrayBuilder a = new BoolBuilder(base.dataTable);
            return a;
        }

        /// <summary>
        /// Versions 1 to 4 give 16, 20, 21 and 21, so versions 3 and 4 share a value. Other
        /// versions throw NotSupportedException2.
        /// </summary>
        protected internal override int ResolveVersionSlot(int a)
        {
            int b;
            int i = a;
            switch (i)
            {
                case 1:
                    b = 16;
                    break;
                case 2:
                    b = 20;
                    break;
                case 3:
                    b = 21;
                    break;
                case 4:
                    b = 21;
                    break;
                default:
                    throw new NotSupportedException2("Arrow", "Unknown schema version: " + a + ".");
            }
            return b;
        }
    }
}
