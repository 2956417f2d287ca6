/*
 * KeyStoreWrapper variant that accepts IHttpEvents and passes it on as its callback handler.
 */
namespace Archiving {
	internal class DefaultKeyStoreWrapper : KeyStoreWrapper
	{
		public DefaultKeyStoreWrapper() : this((IHttpEvents) null) { }
		public DefaultKeyStoreWrapper(IHttpEvents events) : base((IAuthCallbacks) events)
		{
		}
	}
}
