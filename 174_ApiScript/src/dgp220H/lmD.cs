/*
 * Serializes an lrw node tree into an lrb writer by recursing through WriteNode. WJ writes into
 * the writer given to the constructor. When none was given, it creates one and wraps the write in
 * that writer's h and n calls. Hq returns the writer's T result. With the parameterless
 * constructor, Hq needs WJ to have run first, because writer stays null until then.
 */
namespace dgp220H {
    internal sealed class lmD : lmg {
        private lrb writer;
        protected internal lmD() : this(null) {
        }
        protected internal lmD(lrb b) {
            writer = b;
        }
        public void WJ(lrw b) {
            if (null == writer) {
                writer = new lrb(null);
                writer.h();
                WriteNode(b, writer);
                writer.n();
            } else {
                WriteNode(b, writer);
            }
        }
        public object Hq() {
            return writer.T();
        }
        private static void WriteNode(lrw node, lrb output) {
            // Only the low byte of E picks the case, so E=0x104 acts as 4. Kinds 3 and 4 recurse
            // into their children. They open and close their own h/G pair only when node.h is
            // non-null, so an unnamed container writes its children straight into the enclosing
            // level. Kinds not listed write nothing.
            switch (node.E & 255) {
            case 3:
            case 4:
                if (null != node.h) {
                    output.h(node.h, node.E);
                }
                for (int i = 0; i < node.w(); i++) {
                    lrw child = node.R(i);
                    WriteNode(child, output);
                }
                if (null != node.h) {
                    output.G();
                }
                break;
            case 1:
            case 2:
            case 8:
            case 9:
            case 16:
            case 18:
                output.h(node.h, node.E);
                output.h((object)string.Concat(node.dgj));
                output.G();
                break;
            case 5:
                output.h(node.h, node.E);
                output.h((object)string.Concat(node.dgj));
                output.G();
                break;
            case 7:
                output.h(node.h, node.E);
                output.h((object)string.Concat(node.dgj));
                output.G();
                break;
            case 10:
                output.h(node.h, node.E);
                output.G();
                break;
            case 11:
                output.h(node.h, node.E);
                output.h((object)(string)node.dgj);
                output.G();
                break;
            }
        }
    }
}
