using System;
using System.Runtime.CompilerServices;
using DBArrowCtrl.Org.Apache.Arrow.Memory;
using DBArrowCtrl.Org.Apache.Arrow.Vector;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Ipc;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Ipc.Message;
using DBArrowCtrl.Org.Apache.Arrow.Vector.Types.Pojo;

namespace fi220i
{
    /// <summary>
    /// Helper for converting Arrow date values.
    /// </summary>
    internal sealed class QdF
    {
        #region Member Function
        /// <summary>
        /// Converts a day count since 1970-01-01 to a date.
        /// </summary>
        /// <param name="days">int value</param>
        /// <returns>Converted date</returns>
        public static object k(int days) {
            // Example: 1 gives 1970-01-02 UTC; negative counts give dates before 1970.
            object f = Epoch.AddDays((double)days); return f; }
        #endregion
        #region Member Variable
        private readonly static System.DateTime Epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        /// <summary>
        /// Day count up to 1970-01-01.
        /// </summary>
        private static long DaysToEpoch = 719528;
        #endregion
    }
}
