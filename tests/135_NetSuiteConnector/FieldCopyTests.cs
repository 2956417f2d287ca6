using Xunit;

namespace Backend.Tests.NetSuite135
{
    /// <summary>
    /// The field descriptor copies of part 135 derive the short name on the copy, not the source.
    /// </summary>
    public class FieldCopyTests
    {
        [Fact]
        public void CopyDerivesShortNameOnTarget()
        {
            var source = new global::dno230Y.ColumnSettings { D = "Parent_name", c = "_listRecord" };
            var target = new global::dno230Y.ColumnSettings { u = "stale" };
            source.a(target);
            Assert.Equal("parent", target.u);
            Assert.Equal("", source.u);
            var column = new global::NetSuiteConnector.ColumnSettings { Name = "Parent_name", FieldType = "_listRecord" };
            var copy = new global::NetSuiteConnector.ColumnSettings { TableName = "stale" };
            column.CopyFrom(copy);
            Assert.Equal("parent", copy.TableName);
            Assert.Equal("", column.TableName);
        }
    }
}
