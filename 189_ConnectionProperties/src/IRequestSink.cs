namespace ConnectionProperties
{
	interface IRequestSink
	{
		void Handle(RequestInfo request);
    }
}
