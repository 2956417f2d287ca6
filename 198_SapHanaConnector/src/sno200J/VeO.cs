namespace sno200J {
    
    
    /// <summary>
    /// Has a function of batch executing SQL statement. And has a connection function.
    /// </summary>
    internal sealed class VeO : global::sno200J.VeF {
        
        /// <summary>
        /// The flag that shows the initial issue of command.
        /// </summary>
        private bool firstCommandSent = false;
        
        /// <summary>
        /// The collection of SQL statement.
        /// </summary>
        private readonly global::sno200J.uFR<string> statements = new global::sno200J.uFR<string>();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeO"/> class.
        /// </summary>
        /// <param name="session">The object for communication using a hdb.</param>
        public VeO(global::sno200J.VeV session) : 
                base(session) {
        }
        
        /// <summary>
        /// Adds the SQL statement.
        /// </summary>
        /// <param name="sql">The SQL statement.</param>
        public void v(string sql) {
            // Statements are sent in the order they were added.
            this.statements.Add(sql);
        }
        
        /// <summary>
        /// Executes the SQL statement.
        /// </summary>
        /// <returns>The batch execution result.</returns>
        internal override global::sno200J.QJ lz() {
            // One row count slot is kept per statement, matched to reply segments by position.
            int count = this.statements.pM();
            int[] rowCounts = new int[count];
            VVH request = this.F.m();
            // All statements go into a single request packet, one segment each, sent in one round
            // trip.
            VFZ message = VFZ.m(this.F, request);
            global::sno200J.RJD<string> enumerator = this.statements.X();
            try {
                while (enumerator.MoveNext()) {
                    string statement = enumerator.get_Current();
                    global::sno200J.VeI segment = message.G(2);
                    // The node name list is attached only to the first segment this instance ever
                    // sends. The flag is never reset, so a second lz call sends none.
                    if ((this.firstCommandSent == false)) {
                        segment.o(this.F.u());
                        this.firstCommandSent = true;
                    }
                    segment.h(statement);
                    segment.m();
                }
            }
            finally {
                if ((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            message.K();
            global::sno200J.VVW packet = this.F.o();
            VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.F.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.y();
            for (int index = 0; (index < count); index++) {
                // Row counts are read from each reply segment's part 12. Slot i is -1 when segment
                // i carries no rows-affected part.
                global::sno200J.VFp rowsAffected = ((global::sno200J.VFp)(replyPacket.dfu.Ba(index).S(12)));
                rowCounts[index] = ((rowsAffected == null) ? -1 : rowsAffected.h()[0]);
            }
            global::sno200J.VeQ result = new global::sno200J.VeQ(rowCounts);
            result.h(replyPacket.Q());
            return result;
        }
    }
}
