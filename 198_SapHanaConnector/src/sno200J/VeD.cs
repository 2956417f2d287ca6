namespace sno200J {
    
    
    /// <summary>
    /// Has a function of batch executing SQL statement of prepared. And has a connection
    /// function.
    /// </summary>
    internal sealed class VeD : global::sno200J.VeF {
        
        /// <summary>
        /// The SQL statement.
        /// </summary>
        private readonly string sql;
        
        /// <summary>
        /// The parameter information from the prepare reply.
        /// </summary>
        private global::sno200J.VFV parameterMetadata = null;
        
        /// <summary>
        /// The statement information from the prepare reply.
        /// </summary>
        private global::sno200J.VFQ statementInfo = null;
        
        /// <summary>
        /// The raw packet of the batch.
        /// </summary>
        private VVH batchPacket;
        
        /// <summary>
        /// The batch execution command.
        /// </summary>
        private VFZ batchMessage = null;
        
        /// <summary>
        /// The parameterized command.
        /// </summary>
        private global::sno200J.VeI executeSegment = null;
        
        /// <summary>
        /// The batch data.
        /// </summary>
        private global::sno200J.VFD batchData = null;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeD"/> class.
        /// </summary>
        /// <param name="session">The object for communication using a hdb.</param>
        /// <param name="sql">The SQL statement.</param>
        public VeD(global::sno200J.VeV session, string sql) : 
                base(session) {
            // Call f to prepare before Q. Q reads parameterMetadata and statementInfo, which stay
            // null until then.
            this.sql = sql;
        }
        
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Reset() {
            this.parameterMetadata = null;
            this.statementInfo = null;
        }
        
        /// <summary>
        /// Prepare.
        /// </summary>
        public void f() {
            this.Reset();
            VVH request = this.F.m();
            VFZ message = VFZ.m(this.F, request);
            global::sno200J.VeI segment = message.G(3);
            segment.o(this.F.u());
            segment.h(this.sql);
            segment.m();
            message.K();
            global::sno200J.VVW packet = this.F.o();
            VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.F.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.y();
            this.statementInfo = global::sno200J.VFa.t(replyPacket);
            this.parameterMetadata = global::sno200J.VFa.y(replyPacket);
            if (global::sno200J.VFa.c(replyPacket) != null) {
                this.F.b(((byte[])(global::sno200J.VFa.c(replyPacket).u(1))));
            }
        }
        
        /// <summary>
        /// Sets up the variable.
        /// </summary>
        /// <param name="batchValues">The batch value of the variable.</param>
        public void Q(global::sno200J.upO batchValues) {
            // New parameter entries are built only when a new batch starts. Rows added later reuse
            // the types fixed by the first row.
            global::sno200J.VFG[] parameters = null;
            if ((this.batchMessage == null)) {
                parameters = new global::sno200J.VFG[this.parameterMetadata.v().Length];
            }
            object[] values = this.ConvertValues(batchValues, this.parameterMetadata.v(), parameters);
            // Starting a batch holds one pooled packet until lz sends it, so a batch keeps one of
            // the session's two raw packets busy.
            if ((this.batchMessage == null)) {
                this.batchPacket = this.F.m();
                this.batchMessage = global::sno200J.VFZ.m(this.F, this.batchPacket);
                this.executeSegment = this.batchMessage.G(13);
                this.executeSegment.u(this.statementInfo.Q());
                this.batchData = new global::sno200J.VFD(this.batchPacket, parameters);
            }
            // When the current batch has room, the row is appended. Otherwise the pending batch is
            // sent, and the recursive call starts a new batch with this row, because FinishBatch
            // cleared batchMessage.
            if (this.batchData.m(values)) {
                this.batchData.c(values);
                this.batchData.lY();
            }
            else {
                this.lz();
                this.batchPacket = null;
                this.Q(batchValues);
            }
        }
        
        /// <summary>
        /// Finishes the batch command so that it can be sent.
        /// </summary>
        private void FinishBatch() {
            // Order matters: the data is attached to the segment before the data, segment and
            // message are each closed. Clearing the fields makes the next Q start a new batch.
            if (((this.executeSegment != null) 
                        && (this.batchData != null))) {
                this.executeSegment.E(this.batchData);
            }
            if ((this.batchData != null)) {
                this.batchData.h();
                this.batchData = null;
            }
            if ((this.executeSegment != null)) {
                this.executeSegment.m();
                this.executeSegment = null;
            }
            if ((this.batchMessage != null)) {
                this.batchMessage.K();
                this.batchMessage = null;
            }
        }
        
        /// <summary>
        /// Converts the batch value of a variable.
        /// </summary>
        /// <param name="batchValues">The batch value of variable.</param>
        /// <param name="source">The parameters.</param>
        /// <param name="target">The parameters to fill, or null.</param>
        /// <returns>The values.</returns>
        private object[] ConvertValues(global::sno200J.upO batchValues, global::sno200J.VFG[] source, global::sno200J.VFG[] target) {
            // The value count comes from batchValues. source must have at least that many entries,
            // and target, when given, must be at least as long.
            object[] values = new object[batchValues.D()];
            for (int index = 0; (index < batchValues.D()); index++) {
                global::sno200J.VRB converted = global::sno200J.VRl.W(batchValues.Q(index), source[index]);
                if ((target != null)) {
                    global::sno200J.VFG parameter = new global::sno200J.VFG();
                    parameter.Q = source[index].Q;
                    parameter.o = converted.w;
                    target[index] = parameter;
                }
                values[index] = converted.g;
            }
            return values;
        }
        
        /// <summary>
        /// Executes the batch SQL statement(s).
        /// </summary>
        /// <returns>The batch execution result.</returns>
        internal override global::sno200J.QJ lz() {
            // lz requires at least one Q call since the last send. Otherwise batchPacket is null
            // and the send fails.
            this.FinishBatch();
            VVW packet = this.F.o();
            VVX reply = packet.Od(this.batchPacket.lH(), 0, this.batchPacket.lx());
            this.F.K(this.batchPacket);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.y();
            global::sno200J.VFp rowsAffected = global::sno200J.VFa.X(replyPacket);
            // When the reply has no rows-affected part, the result is the single count -1.
            // Otherwise there is one count per row the server reported.
            int[] rowCounts = ((rowsAffected == null) ? new int[] {
                        -1} : rowsAffected.h());
            global::sno200J.VeQ result = new global::sno200J.VeQ(rowCounts);
            result.h(replyPacket.Q());
            return result;
        }
    }
}
