/*
 * Reads the "samples" array of one top-level property and records, for each column, the sample
 * values and the path shape they appear at. Er and Ea track nesting with a state, an object depth
 * and an array depth, and path starts at the root property name. EF decides from the flattening
 * options whether a value counts, then adds it to valueTypes under the column name built from
 * path. InferPropertiesParser polls IsDone after each end event and then reads GetColumnTypes and
 * GetColumnPaths.
 */
using galdavo;
using System;

namespace galdavo {
    sealed class InferSamplesParser : galdavo.IW {
        /// <summary>
        /// States: 0 is before the outer array, 1 is inside it, 2 is inside an object awaiting a
        /// key, 3 follows a key and 4 is inside a nested array.
        /// </summary>
        private int state = 0;
        private Fg stateStack = new Fg();
        private bOy<object> path = new bOy<object>();
        private bool done = false;
        private bool flattenObjects = false;
        private bool numericStrings = false;
        private int flattenArrays = 0;
        private string separator = null;
        private galdavo.PF valueTypes = null;
        private IOF<string, string> columnPaths = new IOF<string, string>();
        private int arrayDepth = 0;
        private int objectDepth = 0;
        /// <summary>
        /// root is the property's column name, so every column built here starts with it.
        /// </summary>
        public InferSamplesParser(string root, string separator, bool flattenObjects, int flattenArrays, bool numericStrings) {
            this.path.Add(root);
            this.valueTypes = new galdavo.PF();
            this.columnPaths = new IOF<string, string>();
            this.flattenObjects = flattenObjects;
            this.flattenArrays = flattenArrays;
            this.separator = separator;
            this.numericStrings = numericStrings;
        }
        public bool IsDone() {
            bool rv = this.done;
            return rv;
        }
        public IOF<string, string> GetColumnPaths() {
            IOF<string, string> rv = this.columnPaths;
            return rv;
        }
        /// <summary>
        /// Builds a new map on each call, holding one type from valueTypes.j for each name listed
        /// by valueTypes.X().
        /// </summary>
        public IOF<string, string> GetColumnTypes() {
            IOF<string, string> types = new IOF<string, string>();
            using (dIq<string> names = this.valueTypes.X().w()) {
                while (names.MoveNext()) {
                    string name = names.Current;
                    types.d(name, this.valueTypes.j(name));
                }
            }
            return types;
        }
        public void Er(string s) {
            // Only the first "[" opens the outer samples list; any later "[" is a nested array.
            if (this.state == 0 && s.Equals("[")) {
                this.state = 1;
                return;
            }
            // A nested array adds position 0 to path and keeps the outer state in stateStack so
            // that "]" can return to it.
            if (s.Equals("[")) {
                this.arrayDepth += 1;
                this.stateStack.I(this.state);
                this.state = 4;
                this.path.Add(0);
                return;
            }
            if (s.Equals("{")) {
                this.objectDepth += 1;
                this.stateStack.I(this.state);
                this.state = 2;
                return;
            }
            // A key is added to path only right after "{" or after the previous key ended; in
            // other states, plain names are ignored.
            if (this.state == 2) {
                this.state = 3;
                this.path.Add(s);
            }
        }
        public void Ea(string s) {
            switch (this.state) {
                case 2:
                case 3:
                    if (s.Equals("}")) {
                        this.objectDepth--;
                        this.state = this.stateStack.X();
                        break;
                    }
                    // Any end event other than "}" in state 2 or 3 ends a key. Its name comes off
                    // path and the object again awaits a key.
                    dEF.V<object>(path);
                    this.state = 2;
                    break;
                case 4:
                    if (s.Equals("]")) {
                        this.arrayDepth -= 1;
                        this.state = this.stateStack.X();
                        dEF.V<object>(path);
                        break;
                    }
                    break;
                case 1:
                    if (s.Equals("]")) {
                        this.done = true;
                    }
                    break;
            }
            // After any end event that leaves the parser in state 4, the int at the last path
            // position becomes index + 1. Example: path [root,0] becomes [root,1] once the first
            // element object or inner array closes.
            if (this.state == 4) {
                int index = (int)this.path.lG(this.path.ty() - 1);
                this.path.w(this.path.ty() - 1, index + 1);
            }
        }
        /// <summary>
        /// Checks the innermost array position against flattenArrays. Example: with 2, positions 0
        /// and 1 pass and 2 fails. -1 and values outside every array always pass.
        /// </summary>
        private bool IsWithinArrayLimit() {
            if (this.flattenArrays == -1) {
                return true;
            }
            if (this.arrayDepth == 0) {
                return true;
            }
            bool rv;
            for (int index = path.ty() - 1; index >= 0; index--) {
                if (path.lG(index) is int) {
                    int element = (int)this.path.lG(index);
                    rv = element < this.flattenArrays;
                    return rv;
                }
            }
            rv = true;
            return rv;
        }
        private string GetPathShape() {
            ddI rv = new ddI();
            bool first = true;
            using (dIq<object> items = this.path.w()) {
                while (items.MoveNext()) {
                    object item = items.Current;
                    if (first) {
                        first = false;
                        continue;
                    }

                    if (item is int) {
                        rv.sF("[");
                        continue;
                    }
                    rv.sF("{");
                }
            }
            return rv.ToString();
        }
        public void EF(string s) {
            // A value counts only if it is outside every array when array flattening is off,
            // outside every object when object flattening is off, and within the array limit.
            bool include = true;
            if (flattenArrays == 0) {
                include = include && arrayDepth == 0;
            }
            if (!this.flattenObjects) {
                include = include && objectDepth == 0;
            }
            if (include) {
                include = this.IsWithinArrayLimit();
            }
            string columnName = dEF.M(path, this.separator);
            switch (this.state) {
                case 3:
                    if (include) {
                        bool[] flags = new bool[1];
                        string value = dEF.g(s, flags);
                        // Values that end in "..." are not recorded, so they add neither a type
                        // nor a shape.
                        if (!value.EndsWith("...")) {
                            this.valueTypes.w(columnName, value);
                            this.columnPaths.d(columnName, GetPathShape());
                            if (!this.numericStrings && flags[0]) {
                                dEF.S(columnName, this.valueTypes);
                            }
                        }
                    }
                    this.state = 2;
                    break;
                case 4:
                    if (include) {
                        bool[] flags = new bool[1];
                        string value = dEF.g(s, flags);
                        if (!value.EndsWith("...")) {
                            this.valueTypes.w(columnName, value);
                            this.columnPaths.d(columnName, GetPathShape());
                            if (!this.numericStrings && flags[0]) {
                                dEF.S(columnName, this.valueTypes);
                            }
                        }
                    }
                    break;
                // Values met in other states, such as plain samples directly in the outer array,
                // are recorded under the root column whatever the include checks decided.
                default:
                    bool[] valueFlags = new bool[1];
                    string sampleValue = dEF.g(s, valueFlags);
                    if (!sampleValue.EndsWith("...")) {
                        this.valueTypes.w(columnName, sampleValue);
                        this.columnPaths.d(columnName, GetPathShape());
                        if (!this.numericStrings && valueFlags[0]) {
                            dEF.S(columnName, this.valueTypes);
                        }
                    }
                    break;
            }
        }
        public void EF(int code, string message) { }
        public void Ev(string s) { }
        public void En(string s) { }
        public void D() { }
        public void i() { }
    }
}
