namespace frp240r
{
    internal class JG: Jl, JW,JP,System.IDisposable
    {
        /// <summary>
        /// Both shorter constructors chain into the three-argument one, so JG() means no handler
        /// and this instance as owner.
        /// </summary>
        public JG():this(null){}
        public JG(Tq target):this(target,null){}
        private VuA connector = null;
        private Tq handler = null;
        public JG(Tq target,object owner)
        {
            handler = target;
            // A uXP from the VuA constructor or from any setter is swallowed. The object is still
            // built, with connector left null or only partly configured.
            try
            {
                connector = new VuA(this,owner == null?this: owner);
                // None of these values depends on target or owner, so every JG starts its
                // connector with the same configuration.
                connector.pK(0);
                connector.Md("");
                connector.B("");
                connector.Mt("");
                connector.d("3DES");
                connector.s("");
                connector.Mg(0);
                connector.E(true);
                connector.t(false);
                connector.k("");
                connector.Cd("");
                connector.rKN("");
                connector.Cn(true);
                connector.ME(0);
                connector.MO("");
                connector.MV("");
                connector.W("");
                connector.Mf(0);
                connector.q("SHA256");
                connector.rKG(0);
                connector.Zv(3);
                connector.Mx("");
                connector.er(60);
            }catch(uXP){}
        }
        public void Dispose()
        {
            // Clearing connector afterwards makes a repeated Dispose call a no-op.
            bool missing = connector == null;
            if(!missing)
            {
                connector.Dispose();
                connector = null;
            }
        }
        public void x(System.String value)
        {
            try
            {
                connector.eQ(new YSN(value));
            }catch(uXP ex)
            {
                throw new ViN(ex);
            }
        }
        public void I(System.Int32 code,System.String first,System.String second,System.String third)
        {
            try
            {
                connector.eQ(new YSN(code,first,second,third));
            }catch(uXP ex)
            {
                throw new ViN(ex);
            }
        }
        public System.String P(System.String value)
        {
            try
            {
                return connector.Ap(value);
            }catch(uXP ex)
            {
                throw new ViN(ex);
            }
        }
        /// <summary>
        /// If no handler was given, every notification is dropped silently and nothing is raised.
        /// </summary>
        public virtual void K(System.String text,System.Int32 code,System.String detail)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.b(text,code,detail);
            }
        }
        /// <summary>
        /// Several relays map to handler methods with different names: X and J go to K, F to r, y
        /// to G, and the offset-and-length overload of K goes to U.
        /// </summary>
        public virtual void X(System.Int32 code)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.K(code);
            }
        }
        public virtual void J(System.Int32 code,System.String text)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.K(code,text);
            }
        }
        public virtual void F(System.Int32 code,System.String text)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.r(code,text);
            }
        }
        public virtual void K(System.Byte[] data,System.String first,System.String second,System.String third,System.Boolean[] flags)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.K(data,first,second,third,flags);
            }
        }
        public virtual void i(System.String text)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.r(text);
            }
        }
        public virtual void y(System.Int32 code)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.G(code);
            }
        }
        public virtual void K(System.Int32 code,System.Int64 offset,System.Int32 length,System.Byte[] data)
        {
            bool missing = handler == null;
            if(!missing)
            {
                handler.U(code,offset,length,data);
            }
        }
    }
}
