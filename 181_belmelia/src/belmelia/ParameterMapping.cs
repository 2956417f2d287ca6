/*
 * Keeps nine dOA objects and an integer flag together as one mapping that can be reset and copied.
 * Each string getter returns whatever D returns on its own dOA. Clear calls G on all nine and
 * zeroes the flag. Clone makes a shallow copy that shares the same dOA objects.
 */
using System;
using System.Linq;

namespace belmelia {
    #pragma warning disable 1591

    /// <summary>
    /// Holds a set of mapped parameter values.
    /// </summary>
    internal sealed class ParameterMapping: ICloneable {

        #region Custom properties from mapping 
        /// <summary>
        /// A plain int, so Clone copies it by value and each copy keeps its own flag; it starts at
        /// 0.
        /// </summary>
        private int flagValue;
        #endregion

        #region Mapping collections

        /// <summary>
        /// Each dOA is created once per instance, and the class never reassigns these fields
        /// afterwards.
        /// </summary>
        private dOA parameter1 = new dOA();

        private dOA parameter2 = new dOA();

        private dOA parameter3 = new dOA();

        private dOA parameter4 = new dOA();

        private dOA parameter5 = new dOA();

        private dOA parameter6 = new dOA();

        private dOA parameter7 = new dOA();

        private dOA parameter8 = new dOA();

        private dOA parameter9 = new dOA();

        #endregion

        /// <summary>
        /// Clears all the parameters.
        /// </summary>
        public void Clear() {
            parameter1.G();
            parameter2.G();
            parameter3.G();
            parameter4.G();
            flagValue = 0;
            parameter5.G();
            parameter6.G();
            parameter7.G();
            parameter8.G();
            parameter9.G();
        }

        public string GetParameter1() {
            string result = parameter1.D();
            return result;
        }

        public string GetParameter2() {
            string result = parameter2.D();
            return result;
        }

        public string GetParameter3() {
            string result = parameter3.D();
            return result;
        }

        public string GetParameter4() {
            string result = parameter4.D();
            return result;
        }

        /// <summary>
        /// Returns 0 for a new instance and after Clear.
        /// </summary>
        public int GetFlagValue() {
            int result = flagValue;
            return result;
        }

        public string GetParameter5() {
            string result = parameter5.D();
            return result;
        }

        public string GetParameter6() {
            string result = parameter6.D();
            return result;
        }

        public string GetParameter7() {
            string result = parameter7.D();
            return result;
        }

        public string GetParameter8() {
            string result = parameter8.D();
            return result;
        }

        public string GetParameter9() {
            string result = parameter9.D();
            return result;
        }

        /// <summary>
        /// Method to clone the instance.
        /// </summary>
        /// <returns>A shallow copy of this instance.</returns>
        public object Clone() {
            // MemberwiseClone copies the flag but only the references to the dOA objects, so
            // calling Clear on the copy also runs G on the original's objects while resetting only
            // the copy's flag.
            object result = this.MemberwiseClone();
            return result;
        }
    }
}
#pragma warning restore 1591
