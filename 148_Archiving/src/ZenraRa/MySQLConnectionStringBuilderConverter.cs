using System;

namespace ZenraRa {
    /// <summary>
    /// Type converter of the MySQL builder's settings: plain strings, with a drop-down of the
    /// choices a property's CandidateValueAttribute names. It does what XMLConnectionStringBuilderConverter does.
    /// </summary>
    public class MySQLConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
