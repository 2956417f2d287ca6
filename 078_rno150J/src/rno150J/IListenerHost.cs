namespace rno150J
{
    /// <summary>
    /// A host that starts and stops the remoting listeners (the service drives it).
    /// </summary>
    internal interface IListenerHost
    {
        bool RY();
        bool RO();
    }
}
