namespace sno200J {
    
    
    /// <summary>
    /// Has a function of executing a static SQL statement. And has a connection function.
    /// </summary>
    internal sealed class Vee : global::sno200J.VeF {
        
        /// <summary>
        /// The SQL statement.
        /// </summary>
        private readonly string sql;
        
        /// <summary>
        /// The object for hdb LOB communication.
        /// </summary>
        private readonly global::sno200J.Wl lobChannel;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Vee"/> class.
        /// </summary>
        /// <param name="sql">The SQL statement.</param>
        /// <param name="session">The object for communication using a hdb.</param>
        /// <param name="lobChannel">The object for hdb LOB communication.</param>
        public Vee(string sql, global::sno200J.VeV session, global::sno200J.Wl lobChannel) : 
                base(session) {
            this.sql = sql;
            this.lobChannel = lobChannel;
        }
        
        /// <summary>
        /// Gets a result of execution.
        /// </summary>
        /// <returns>The result of execution.</returns>
        internal override global::sno200J.QJ lz() {
            // The request packet comes from the session pool. It is returned at 470 immediately
            // after the send, before the reply is parsed.
            VVH request = this.F.m();
            VFZ message = VFZ.m(this.F, request);
            global::sno200J.VeI segment = message.G(2);
            // The node name list from the properties is attached to the segment ahead of the SQL
            // text.
            segment.o(this.F.u());
            segment.h(this.sql);
            segment.m();
            message.K();
            global::sno200J.VVW packet = this.F.o();
            VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.F.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.y();
            // When the reply carries a session-data part, its field 1 replaces the session's
            // execute buffer for later statements.
            if (global::sno200J.VFa.c(replyPacket) != null) {
                this.F.b(((byte[])(global::sno200J.VFa.c(replyPacket).u(1))));
            }
            global::sno200J.VFF resultMetadata = global::sno200J.VFa.R(replyPacket);
            if (resultMetadata != null) {
                global::sno200J.VFX outputParameters = global::sno200J.VFa.K(replyPacket);
                global::sno200J.uJX[] columns = Veu.n(resultMetadata.v());
                // When W().j() is true, the rows are already inside the reply and are held in
                // memory. Otherwise a result-set id is taken from the reply, and VVu fetches rows
                // through the session.
                if (replyPacket.W().j()) {
                    global::sno200J.VRZ resultSet = new global::sno200J.VVI();
                    global::sno200J.Vek result = new global::sno200J.Vek(resultSet, columns, this.lobChannel);
                    result.u(replyPacket);
                    if (outputParameters != null) {
                        outputParameters.Q(resultSet);
                    }
                    result.Q(replyPacket.Q());
                    return result;
                }
                else {
                    global::sno200J.VFe resultSetId = global::sno200J.VFa.S(replyPacket);
                    global::sno200J.VRZ resultSet = new global::sno200J.VVu(this.F, resultSetId.f(), resultMetadata.v());
                    global::sno200J.Vek result = new global::sno200J.Vek(resultSet, columns, this.lobChannel);
                    result.u(replyPacket);
                    if (outputParameters != null) {
                        outputParameters.Q(resultSet);
                    }
                    result.Q(replyPacket.Q());
                    return result;
                }
            }
            else {
                // Without result metadata this is a plain statement. The row count is the first
                // entry of the rows-affected part, or 0 when that part is missing.
                int rowCount = 0;
                global::sno200J.VFp rowsAffected = global::sno200J.VFa.X(replyPacket);
                if (rowsAffected != null) {
                    rowCount = rowsAffected.h()[0];
                }
                global::sno200J.Vek result = new global::sno200J.Vek(rowCount);
                result.Q(replyPacket.Q());
                return result;
            }
        }
    }
}
