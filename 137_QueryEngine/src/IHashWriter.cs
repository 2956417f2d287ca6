/*
 * Progress sink that also accepts a next progress sink.
 */
namespace QueryEngine {
    using System.Security.Cryptography;

    internal interface IHashWriter : QueryEngine.IProgressSink {
		void SetNext(QueryEngine.IProgressSink next);
	}
}
