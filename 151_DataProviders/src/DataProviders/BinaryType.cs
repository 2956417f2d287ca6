/*
 * Field type for binary columns: it creates a BinaryBuilder over the field's schema table and maps
 * a metadata version to a fixed number.
 */
namespace DataProviders
{
    internal class BinaryType : FieldType
    {
        public BinaryType(FieldTable a) : base(a)
        {
        }

        public override ArrayBuilder CreateBuilder()
        {
            ArrayBuilder a = new BinaryBuilder(base.dataTable);
            return a;
        }

        /// <summary>
        /// Versions 1 to 4 give 18, 22, 23 and 25. Any other version, such as 0 or 5, throws
        /// NotSupportedException2.
        /// </summary>
        protected internal override int ResolveVersionSlot(int a)
        {
            int b;
            int i = a;
            switch (i)
            {
                case 1:
                    b = 18;
                    break;
                case 2:
                    b = 22;
                    break;
                case 3:
                    b = 23;
                    break;
                case 4:
                    b = 25;
                    break;
                default:
                    throw new NotSupportedException2("Arrow", "Unknown schema version: " + a + ".");
            }
            return b;
        }
    }
}
