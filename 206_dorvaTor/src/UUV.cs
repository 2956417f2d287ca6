/*
 * Supplies only the SYSDATETIME descriptor through an override of YB, inheriting from AA, and
 * declares no Yi of its own.
 */
namespace dorvaTor {
    class UUV : AA, Al {
        public override string YB() {
            string info = "<rsb:info title='SYSDATETIME()' desc='Returns the current time stamp as a datetime value of the database system. It is equal to GETDATE and CURRENT_TIMESTAMP.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current time stamp of the database system.' xs:type='datetime'/></rsb:info>";
            return info;
        }
    }
}
