namespace rno150J
{
    /// <summary>
    /// One remoting listener: whether it should run (RZ), whether it runs (MI), start (RO) and stop (Ma).
    /// </summary>
    internal interface IListener
    {
        bool RZ();
        bool MI();
        bool RO(bool silently);
        void Ma();
    }
}
