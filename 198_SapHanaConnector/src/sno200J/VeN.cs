namespace sno200J {
    /// <summary>
    /// Has a function of executing SQL statement of prepared. And has a connection function.
    /// </summary>
    internal sealed class VeN : global::sno200J.VeF {
        
        /// <summary>
        /// The SQL statement.
        /// </summary>
        private readonly string sql;
        
        /// <summary>
        /// The object for hdb LOB communication.
        /// </summary>
        private readonly global::sno200J.Wl lobChannel;
        
        /// <summary>
        /// The prepare result.
        /// </summary>
        private global::sno200J.VFF resultMetadata = null;
        
        /// <summary>
        /// The parameter information from the prepare reply.
        /// </summary>
        private global::sno200J.VFV parameterMetadata = null;
        
        /// <summary>
        /// The statement information from the prepare reply.
        /// </summary>
        private global::sno200J.VFQ statementInfo = null;
        
        /// <summary>
        /// Parameterization information.
        /// </summary>
        private global::sno200J.VFG[] parameters;
        
        /// <summary>
        /// Value of variable.
        /// </summary>
        private object[] values;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeN"/> class.
        /// </summary>
        /// <param name="session">The object for communication using a hdb.</param>
        /// <param name="sql">The SQL statement.</param>
        /// <param name="lobChannel">The object for hdb LOB communication.</param>
        public VeN(global::sno200J.VeV session, string sql, global::sno200J.Wl lobChannel) : 
                base(session) {
            // Call u to prepare before lz. Until then, statementInfo is null and the parameter
            // arrays are unset.
            this.sql = sql;
            this.lobChannel = lobChannel;
        }
        
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Reset() {
            this.resultMetadata = null;
            this.parameterMetadata = null;
            this.statementInfo = null;
            this.parameters = new global::sno200J.VFG[0];
            this.values = new object[0];
        }
        
        /// <summary>
        /// Prepare.
        /// </summary>
        public void u() {
            // Reset runs before sending, so a prepare that throws leaves empty arrays and every
            // index check then rejects the index.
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
            this.resultMetadata = global::sno200J.VFa.R(replyPacket);
            this.statementInfo = global::sno200J.VFa.t(replyPacket);
            this.parameterMetadata = global::sno200J.VFa.y(replyPacket);
            global::sno200J.VFO sessionData = global::sno200J.VFa.c(replyPacket);
            if (sessionData != null) {
                this.F.b(((byte[])(sessionData.u(1))));
            }
            // Parameter entries are copied instead of shared, so type changes made by Q do not
            // alter the prepare metadata. A reply with no parameter part leaves both arrays empty.
            if (this.parameterMetadata != null) {
                global::sno200J.VFG[] source = this.parameterMetadata.v();
                this.parameters = new global::sno200J.VFG[source.Length];
                for (int index = 0; (index < source.Length); index++) {
                    global::sno200J.VFG parameter = new global::sno200J.VFG();
                    parameter.Q = source[index].Q;
                    parameter.o = source[index].o;
                    this.parameters[index] = parameter;
                }
                this.values = new object[this.parameters.Length];
            }
        }
        
        /// <summary>
        /// Gets the parameter information.
        /// </summary>
        /// <param name="index">The index of the variable.</param>
        /// <returns>The parameter information.</returns>
        public global::sno200J.VFG i(int index) {
            // Only the upper bound is checked here. A negative index reaches the array itself and
            // raises IndexOutOfRangeException.
            if ((index >= this.parameters.Length)) {
                throw WH.R(null, "Invalid parameter index [{0}].", new object[] { index });
            }
            return this.parameters[index];
        }
        
        /// <summary>
        /// Sets up the variable.
        /// </summary>
        /// <param name="index">The index of the variable.</param>
        /// <param name="value">The value of the variable.</param>
        /// <param name="type">The type of the variable.</param>
        public void Q(int index, object value, int type) {
            if ((index >= this.parameters.Length)) {
                throw WH.R(null, "Invalid parameter index [{0}].", new object[] { index });
            }
            // The type is stored on the copied entry, so each call to Q can change the type sent
            // for that position.
            this.parameters[index].o = type;
            this.values[index] = value;
        }
        
        /// <summary>
        /// Executes the SQL statement(s).
        /// </summary>
        /// <returns>The executed result.</returns>
        internal override global::sno200J.QJ lz() {
            // This runs the statement prepared by u. statementInfo must be set, or the call at 652
            // fails with a null reference.
            VVH request = this.F.m();
            VFZ message = VFZ.m(this.F, request);
            global::sno200J.VeI segment = message.G(13);
            segment.u(this.statementInfo.Q());
            segment.W(this.values, this.parameters);
            segment.m();
            message.K();
            global::sno200J.VVW packet = this.F.o();
            VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.F.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            // Column metadata is passed to the reply before any reader parses rows, so row data
            // can be decoded by column type.
            if ((this.resultMetadata != null)) {
                replyPacket.S(this.resultMetadata.v());
            }
            global::sno200J.VRa replyReader = new global::sno200J.VRa(replyPacket, this.F);
            global::sno200J.uJX[] columns;
            // Without column metadata, a rows-affected part returns a count-only result. If that
            // part is also missing, the result has zero columns.
            if (((this.resultMetadata == null) 
                        || (this.resultMetadata.v() == null))) {
                global::sno200J.VFp rowsAffected = global::sno200J.VFa.X(replyPacket);
                if ((rowsAffected != null)) {
                    int rowCount = rowsAffected.h()[0];
                    return new global::sno200J.Vek(rowCount);
                }
                else {
                    columns = new global::sno200J.uJX[0];
                }
            }
            else {
                columns = global::sno200J.Veu.n(this.resultMetadata.v());
            }
            global::sno200J.VFX outputParameters = global::sno200J.VFa.K(replyPacket);
            global::sno200J.VFe resultSetId = global::sno200J.VFa.S(replyPacket);
            // Rows held inline in the reply, or no result-set id, give an in-memory result set.
            // Otherwise a cursor over the result-set id is opened.
            if ((replyReader.m() 
                        || (resultSetId == null))) {
                global::sno200J.VRZ resultSet = new global::sno200J.VVI();
                global::sno200J.Vek result = new global::sno200J.Vek(resultSet, columns, this.lobChannel);
                result.u(replyPacket);
                if ((outputParameters != null)) {
                    outputParameters.Q(resultSet);
                }
                return result;
            }
            else {
                // The reader is advanced before the cursor result is built.
                replyReader.ds();
                global::sno200J.VRZ resultSet = new global::sno200J.VVu(this.F, resultSetId.f(), this.resultMetadata.v());
                global::sno200J.Vek result = new global::sno200J.Vek(resultSet, columns, this.lobChannel);
                result.u(replyPacket);
                if ((outputParameters != null)) {
                    outputParameters.Q(resultSet);
                }
                result.Q(replyPacket.Q());
                return result;
            }
        }
    }
}
