namespace sno200J {
    /// <summary>
    /// Has a function of the authentication and connection of the DB.
    /// </summary>
    internal sealed class Vec : global::sno200J.VeX {
        
        /// <summary>
        /// The communication channel.
        /// </summary>
        private VeV channel;
        
        /// <summary>
        /// The authentication method instance collection.
        /// </summary>
        private readonly RuO<string, VeG> authMethods = new RuO<string, VeG>();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Vec"/> class.
        /// </summary>
        /// <param name="channel">The communication channel.</param>
        /// <param name="properties">The connection property.</param>
        public Vec(VeV channel, global::sno200J.VRH properties) : 
                base(properties) {
            this.channel = channel;
        }
        
        /// <summary>
        /// Starts the authentication.
        /// </summary>
        internal override void VF() {
            // Order matters: the location check may replace the channel, and authentication must
            // run on the final one.
            this.channel = this.A(this.channel);
            this.SendChallenge();
            this.SendResponse();
        }
        
        /// <summary>
        /// Gets the communication channel that started the authentication.
        /// </summary>
        /// <returns>The communication channel.</returns>
        public override global::sno200J.VeV Vk() {
            return this.channel;
        }
        
        /// <summary>
        /// Starts the authentication method challenge.
        /// </summary>
        private void SendChallenge() {
            // Both methods are offered in a single request, keyed by name, and the reply fills in
            // whichever ones the server answers.
            VeG sha256 = new global::sno200J.VeJ();
            VeG pbkdf2 = new global::sno200J.VeJ(true);
            this.authMethods.h(sha256.VC(), sha256);
            this.authMethods.h(pbkdf2.VC(), pbkdf2);
            VVH request = this.channel.m();
            VFZ message = VFZ.m(this.channel, request);
            global::sno200J.VeI segment = message.G(65);
            segment.h(base.T.C, base.T.l, this.authMethods);
            segment.m();
            message.K();
            global::sno200J.VVW packet = this.channel.o();
            global::sno200J.VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.channel.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.m(this.authMethods);
            bool more;
            // Reply parts are read until o reports no more. This is what fills the challenge data
            // in each method.
            do {
                more = replyPacket.o();
            }
            while ((more == true));
            // At least one method must have received server data, or authentication stops here.
            if (((sha256.VO() == null) 
                        && (pbkdf2.VO() == null))) {
                throw VVe.R(null, "The wrong server challenger has been received.", new object[0]);
            }
        }
        
        /// <summary>
        /// Starts the authentication method response.
        /// </summary>
        private void SendResponse() {
            VVH request = this.channel.m();
            VFZ message = VFZ.m(this.channel, request);
            global::sno200J.VeI segment = message.G(66);
            VeG selected = null;
            // The first method with server data, in the collection's enumeration order, is used
            // for the response.
            foreach (VeG method in this.authMethods.Values) {
                if ((method.VO() != null)) {
                    selected = method;
                    break;
                }
            }
            segment.S(base.T.C, base.T.l, selected);
            segment.m(base.T);
            segment.m();
            message.K();
            global::sno200J.VVW packet = this.channel.o();
            global::sno200J.VVX reply = packet.Od(request.lH(), 0, request.lx());
            this.channel.K(request);
            global::sno200J.VFY replyPacket = new global::sno200J.VFY(reply);
            replyPacket.c(selected);
            replyPacket.y();
            // The statement id from the sign-in reply becomes the session's initial statement id.
            this.channel.R(replyPacket.u().T);
        }
    }
}
