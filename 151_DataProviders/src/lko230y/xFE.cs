/*
 * Wraps a JlU and forwards each pl member to it unchanged, except Or. The first call to Or reads a
 * row count from column 0 of the next row and caches it. Later calls return the cached value
 * without touching the statement.
 */
using System;
using System.Data.Common;
namespace lko230y {
    internal class xFE : pl {
        private int num_rows;
        /// <summary>
        /// Despite its name, true means the count has already been read and cached.
        /// </summary>
        private bool m_need_count = false;
        private JlU preparedStatement;
        
        public xFE(JlU ilrs) {
            preparedStatement = ilrs;
            m_need_count = false;
        }
        
        public bool OL() { bool b = preparedStatement.OL(); return b; }
        
        public bool ON() {
            bool b = preparedStatement.ON();
            return b;
        }
        
        public bool Oi(int index) {
            bool b = preparedStatement.Oi(index);
            return b;
        }
        
        public void OY() {
            preparedStatement.OY();
            return;
        }
        
        public FZY[] Op() {
            FZY[] zys = preparedStatement.Op();
            return zys;
        }
        
        public object OO(int index) {
            object obj = preparedStatement.OO(index);
            return obj;
        }
        
        public object su(int index, int rowid) {
            object obj = preparedStatement.su(index, rowid);
            return obj;
        }
        
        public int Ob() {
            int n = preparedStatement.Ob();
            return n;
        }
        
        public int Or() {
            if (m_need_count == false)
            {
                // This uses up an ON() call on the wrapped statement, the same call that this
                // class's ON() forwards.
                if (preparedStatement.ON())
                {
                    object count = preparedStatement.OO(0);
                    // A DBNull count and a false ON() both leave -1.
                    if (count == System.DBNull.Value)
                        this.num_rows = -1;
                    else
                        this.num_rows = (int)(long)count;
                }
                else
                    this.num_rows = -1;
				m_need_count = true;
            }
            return this.num_rows;
        }
        
        public void OK(Za fd) {
            preparedStatement.OK(fd);
        }
    }

}
