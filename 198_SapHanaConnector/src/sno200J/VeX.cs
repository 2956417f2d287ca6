namespace sno200J {
    /// <summary>
    /// Has a function of the connection of the DB.
    /// </summary>
    internal abstract class VeX {
        
        /// <summary>
        /// The connection property.
        /// </summary>
        protected internal readonly global::sno200J.VRH T;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VeX"/> class.
        /// </summary>
        /// <param name="properties">The connection property.</param>
        protected internal VeX(global::sno200J.VRH properties) {
            this.T = properties;
        }
        
        /// <summary>
        /// Starts the connection.
        /// </summary>
        internal abstract void VF();
        
        /// <summary>
        /// Generate communication channel.
        /// </summary>
        /// <returns>communication channel.</returns>
        public abstract global::sno200J.VeV Vk();
        
        /// <summary>
        /// Starts the connection.
        /// </summary>
        /// <param name="session">The communication channel.</param>
        /// <returns>
        /// The communication channel that initiated the connection.
        /// </returns>
        protected internal VeV A(VeV session) {
            // With no A value the session is used as is. Otherwise a request of kind 82 asks the
            // server where to connect.
            if (((this.T.A == null) 
                        || (this.T.A.Length == 0))) {
                return session;
            }
            else {
                VVH request = session.m();
                VFZ message = VFZ.m(session, request);
                global::sno200J.VeI segment = message.G(82);
                segment.W(this.T.A);
                segment.m();
                message.K();
                global::sno200J.VVW packet = session.o();
                global::sno200J.VVX reply = packet.Od(request.lH(), 0, request.lx());
                session.K(request);
                global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
                replyPacket.y();
                global::sno200J.VVY location = ((global::sno200J.VVY)(replyPacket.dfu.Ba(0).F.Ba(0)));
                // When the server accepts this location, the reply's statement id becomes the
                // session's initial one.
                if ((location.c() == true)) {
                    session.R(replyPacket.u().T);
                    return session;
                }
                else {
                    // Otherwise the current channel is closed, and a new session to the reported
                    // host and port inherits the log and session id. The check then repeats on
                    // that session until one is accepted.
                    session.S();
                    global::sno200J.VeV redirected = new global::sno200J.VeV(location.m(), location.v(), this.T);
                    redirected.u(session.Q());
                    redirected.D(session.X());
                    redirected.y();
                    return this.A(redirected);
                }
            }
        }
    }
}
