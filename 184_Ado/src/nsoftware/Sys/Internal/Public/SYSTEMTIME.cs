/*
 * Mirrors the Windows SYSTEMTIME: calendar date, weekday and time of day down to milliseconds.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SYSTEMTIME {

        public short wYear;

        public short wMonth;

        /// <summary>
        /// Day of week runs from 0 to 6, with 0 for Sunday; months run from 1 to 12.
        /// </summary>
        public short wDayOfWeek;

        public short wDay;

        public short wHour;

        public short wMinute;

        public short wSecond;

        public short wMilliseconds;
    }
}
