/*
 * A log target that passes each write, with its level and text, to the LogBridge given at
 * construction; Open and Close do nothing.
 */
using System;

namespace QueryRewriting {
    internal sealed class CustomLogTarget : LogTargetBase {
        private LogBridge bridge;

        public CustomLogTarget(String pathname, String mode, StringList2 fileOption, LogBridge logDevice) : base(pathname, mode, fileOption) {
            String root = StringSlice.h(mode, "CUSTOM://".Length);
            if (root.Length == 0) {
                root = "EvdeFen";
            }
            this.bridge = logDevice;
        }

        /// <summary>
        /// The flush flag is ignored, and when there is no bridge each write is dropped.
        /// </summary>
        protected internal override void Write(int i, String s, bool b) {
            if (this.bridge != null) {
                this.bridge.Write(i, s);
            }
        }

        protected internal override void Close() {
        }

        protected internal override void Open() {
        }
    }
}
