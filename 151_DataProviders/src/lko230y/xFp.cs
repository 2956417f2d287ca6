/*
 * Empty pl implementation. Every check returns false, Op gives an empty array, OO and su give
 * null, Ob and Or give 0, and OY and OK do nothing. Unlike xFE, whose Or returns -1 when no row
 * exists, this reports 0.
 */
using System.Data.Common;
namespace lko230y {
    internal sealed class xFp : pl {
        public bool OL() { bool b = false; return b; }
        
        public bool ON() {
            bool b = false;
            return b;
        }
        
        public bool Oi(int index) {
            bool b = false;
            return b;
        }
        
        public void OY() {
            return;
        }
        
        public FZY[] Op() {
            FZY[] zys = new FZY[0];
            return zys;
        }
        
        public object OO(int index) {
            return null;
        }
        
        public object su(int index, int rowid) {
            object obj = null;
            return obj;
        }
        
        public int Ob() { int n = 0; return n; }
        
        public int Or() { int n = 0; return n; }
        
        public void OK(Za fd) {
        }
    }

}
