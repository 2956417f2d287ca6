/*
 * Date field type whose unit comes from the type table. Unit 0 selects the day-based numbers and
 * unit 1 the millisecond-based numbers when ResolveVersionSlot maps a metadata version.
 * CreateBuilder binds a DateBuilder to the field table with that same unit. Date32Type reuses
 * GetDayWidth so that it skips the unit lookup.
 */
using System;

namespace DataProviders
{
    /// <summary>
    /// Date is either a 32-bit or 64-bit value representing the number of days or milliseconds, respectively,
    /// from the UNIX epoch.
    /// </summary>
    internal class DateType : FieldType
    {
        public DateType(FieldTable hGZ) : base(hGZ)
        {

        }

        public virtual short GetDateUnit()
        {
            // Slot 4 of the type table holds the unit. When that slot is absent the unit defaults
            // to 1, so a missing field takes the GetMillisecondWidth path.
            int a = base.typeTable.ReadVtableField(4);
            short num = a != 0 ? ( short )LittleEndianReader.N(base.typeTable.data, a + base.typeTable.rootOffset) : ( short )1;
            return num;
        }

        public override ArrayBuilder CreateBuilder()
        {
            ArrayBuilder hoj = new DateBuilder(base.dataTable, GetDateUnit());
            return hoj;
        }

        protected internal override int ResolveVersionSlot(int a)
        {
            // Example: an absent unit reads as 1, so version 3 returns GetMillisecondWidth(3) = 7,
            // while unit 0 with version 3 returns 6. Any other unit throws ArgumentException
            // before the version is looked at.
            short go = this.GetDateUnit();
            int num;
            short num1 = go;
            switch (num1)
            {
                case 0:
                    {
                        num = this.GetDayWidth(a);
                        break;
                    }
                case 1:
                    {
                        num = this.GetMillisecondWidth(a);
                        break;
                    }
                default:
                    {
                        throw new System.ArgumentException(string.Concat("Illegal date unit  ", go));
                    }
            }
            return num;
        }

        
        /// <summary>
        /// Every supported version from 1 to 4 yields 6. The method is protected internal so
        /// Date32Type can call it directly. Other versions throw NotSupportedException2.
        /// </summary>
        protected internal int GetDayWidth(int a)
        {
            int l;
            int num = a;
            switch (num)
            {
                case 1:
                    {
                        l = 6;
                        break;
                    }
                case 2:
                    {
                        l = 6;
                        break;
                    }
                case 3:
                    {
                        l = 6;
                        break;
                    }
                case 4:
                    {
                        l = 6;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException2("Arrow", string.Concat("Unknown schema version: ", a, "."));
                    }
            }
            return l;
        }
        /// <summary>
        /// Version 1 yields 6 and versions 2 to 4 yield 7, so only version 1 matches the day-based
        /// value. Other versions throw NotSupportedException2.
        /// </summary>
        private int GetMillisecondWidth(int a)
        {
            int l;
            int num = a;
            switch (num)
            {
                case 1:
                    {
                        l = 6;
                        break;
                    }
                case 2:
                    {
                        l = 7;
                        break;
                    }
                case 3:
                    {
                        l = 7;
                        break;
                    }
                case 4:
                    {
                        l = 7;
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException2("Arrow", string.Concat("Unknown schema version: ", a, "."));
                    }
            }
            return l;
        }
    }
}
