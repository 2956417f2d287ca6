using System;

namespace TorreDex {
    /// <summary>
    /// Type converter of the NetSuite builder's settings: plain strings, with a drop-down of the
    /// choices a property's CandidateValueAttribute names. It does what AuthorizeDotNetConnectionStringBuilderConverter does.
    /// </summary>
    public class NetSuiteConnectionStringBuilderConverter : AuthorizeDotNetConnectionStringBuilderConverter {
    }
}
