using System;

namespace QueryRewriting
{
    // The node type and value type constants of a JSON element.
    internal class JsonKinds
    {
        // The JSON element node type constants.
        public static int NodeUnset = 100;
        /// <summary>
        /// Node kinds start at 100 so they never overlap the value kinds 0 to 6; NodeLimit is an
        /// exclusive upper bound used by range checks.
        /// </summary>
        public static int NodeObject = 101; // object
        public static int NodeArray = 102; // array
        public static int NodeLimit = 103;
        // The JSON element value type constants.
        public static int ValueNone = 0;
        public static int ValueString = 1; // string: text token
        public static int ValueNumber = 2;
        public static int ValueBoolean = 3; // Boolean: true or false
        public static int ValueNull = 4; // null literal: null
        public static int ValueRaw = 5;
        /// <summary>
        /// MaxValueKind is an inclusive bound in JsonNodeBase checks, so 6 itself is accepted as a
        /// kind there.
        /// </summary>
        public static int MaxValueKind = 6;

        public JsonKinds()
        {
        }
    }
}
