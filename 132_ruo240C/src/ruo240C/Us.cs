namespace ruo240C
{
    class Us : Ud
    {
        internal int r = 1;

        internal Us()
        {
        }

        public override string ToString()
        {
            // Builds the text by passing this instance and the current r to a new UC, returning
            // its ToString.
            UC wrapper = new UC(this, r);
            string str = wrapper.ToString();
            return str;
        }
    }
}
