/*
 * Date type fixed to the day unit: the unit is always 0 whatever the schema says, the builder gets
 * no field table, and every version maps through GetDayWidth.
 */
namespace DataProviders
{
    internal class Date32Type : DateType
    {
        public Date32Type(FieldTable hGZ) : base(hGZ)
        {
        }

        public override short GetDateUnit()
        {
            short num = 0;
            return num;
        }

        public override ArrayBuilder CreateBuilder()
        {
            ArrayBuilder hoj = new DateBuilder(null, GetDateUnit());
            return hoj;
        }

        
        protected internal override int ResolveVersionSlot(int a)
        {
            int num = this.GetDayWidth(a);
            return num;
        }
    }
}
