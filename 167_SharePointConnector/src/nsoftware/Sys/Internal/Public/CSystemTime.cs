/*
 * Sets the machine clock to a given local DateTime through Visual Basic's DateAndTime properties.
 */
using System;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public {
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CSystemTime {
        public static void SetSystemTime(DateTime local) {
            // TimeOfDay uses only the time part and Today only the date part, so both assignments
            // are needed.
            Microsoft.VisualBasic.DateAndTime.TimeOfDay = local;
            Microsoft.VisualBasic.DateAndTime.Today = local;
        }
    }
}
