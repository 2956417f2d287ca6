using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using XmlDataProvider;

namespace Backend.Tests.XmlDataProvider
{
    /// <summary>
    /// Runs the XML operations as their caller does: inputs in a context, rows pushed back into it.
    /// </summary>
    public class XmlOperationsTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "xmlops-" + Guid.NewGuid().ToString("N"));
        readonly string file;

        public XmlOperationsTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "people.xml");
            File.WriteAllText(file,
                "<?xml version=\"1.0\"?>\n<people>\n  <person id=\"1\"><name>Ann</name><city>Oslo</city></person>\n" +
                "  <person id=\"2\"><name>Bob</name></person>\n  <team><person id=\"3\"><name>Cid</name></person></team>\n</people>\n");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void OpensAFileAndReadsRowsThroughItsHandle()
        {
            var open = new Context().In("uri", file);
            new OpenOperation().Execute(open);
            string handle = open.Rows.Single()["handle"];

            var get = new Context().In("handle", handle).In("repeatelement", "/people/person")
                .In("map:name", "name").In("map:id", "@id").In("map:city", "city");
            new DomGetOperation().Execute(get);

            Assert.Equal(2, get.Rows.Count);
            Assert.Equal(new[] { "Ann", "1", "Oslo" }, new[] { get.Rows[0]["name"], get.Rows[0]["id"], get.Rows[0]["city"] });
            Assert.Equal("Bob", get.Rows[1]["name"]);
            Assert.False(get.Rows[1].ContainsKey("city"));

            new CloseOperation().Execute(new Context().In("handle", handle));
            Assert.Throws<ConnectorException>(() => new CloseOperation().Execute(new Context().In("handle", handle)));
        }

        [Fact]
        public void SearchesAFileAndStreamsMatchingRows()
        {
            var search = new Context().In("uri", file).In("xpath", "/people/person").In("recursenodes", "true");
            new DomSearchOperation().Execute(search);
            Assert.Equal(new[] { "/people/person[1]", "/people/person[2]" }, search.Rows.Select(r => r["xpath"]));
            Assert.All(search.Rows, r => Assert.Equal("person", r["xname"]));
            // An empty handle searches the document the context already holds, and closes no handle.
            var cached = new Context().In("handle", "").In("xpath", "/people/person");
            cached.JW("_xml", XmlHandleRegistry.GetReaderHandle(new Context().In("uri", file), null));
            new DomSearchOperation().Execute(cached);
            Assert.Equal(new[] { "/people/person[1]", "/people/person[2]" }, cached.Rows.Select(r => r["xpath"]));

            var names = new List<string>();
            var load = new Context().In("uri", file).In("xpath", "/people/person");
            load.OnRow = c => names.Add(XmlHandleRegistry.ReadXPathValue((IXmlDocument)c.Yb("_xml"), c.Current["xpath"] + "name"));
            new DomLoadSearchOperation().Execute(load);
            Assert.Equal(new[] { "/[1]/[1]/", "/[1]/[2]/" }, load.Rows.Select(r => r["xpath"]));
            Assert.Equal(new[] { "Ann", "Bob" }, names);
            Assert.Null(load.Yb("_xml"));
        }

        [Fact]
        public void RefusesCallsWithoutWhatTheyNeed()
        {
            Assert.Throws<ProviderException>(() => new OpenOperation().Execute(new Context()));
            Assert.Throws<ProviderException>(() => new OpenOperation().Execute(new Context().In("uri", file).In("mode", "APPEND")));
            Assert.Throws<ProviderException>(() => new DomGetOperation().Execute(new Context().In("uri", file)));
            Assert.Throws<ProviderException>(() => new DomSearchOperation().Execute(new Context().In("uri", file)));
            Assert.Throws<ConnectorException>(() => new DomGetOperation().Execute(new Context().In("handle", "no-such-handle").In("map:a", "a")));
        }

        [Fact]
        public void WritesNodesThatReadBack()
        {
            string output = Path.Combine(folder, "out.xml");
            var open = new Context().In("uri", output).In("mode", "WRITE");
            new OpenOperation().Execute(open);
            string handle = open.Rows.Single()["handle"];
            new XmlWriteOperation().Execute(new Context().In("handle", handle).In("name", "root"));
            new XmlWriteOperation().Execute(new Context().In("handle", handle).In("type", "ATTRIBUTE").In("name", "v").In("value", "7"));
            new XmlWriteOperation().Execute(new Context().In("handle", handle).In("name", "item").In("value", "a<b"));
            new XmlWriteOperation().Execute(new Context().In("handle", handle).In("type", "ENDELEMENT"));
            new CloseOperation().Execute(new Context().In("handle", handle));

            var get = new Context().In("uri", output).In("map:v", "/root/@v").In("map:item", "/root/item");
            new DomGetOperation().Execute(get);
            Assert.Equal("7", get.Rows.Single()["v"]);
            Assert.Equal("a<b", get.Rows.Single()["item"]);
        }

        /// <summary>The caller's side: named inputs, the rows pushed, named objects.</summary>
        class Context : IExecutionContext
        {
            readonly List<KeyValuePair<string, string>> inputs = new List<KeyValuePair<string, string>>();
            readonly Dictionary<string, object> objects = new Dictionary<string, object>();
            public readonly List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
            public Dictionary<string, string> Current = new Dictionary<string, string>();
            public Action<Context> OnRow;

            public Context In(string name, string value)
            {
                inputs.Add(new KeyValuePair<string, string>(name, value));
                return this;
            }

            IEnumerable<string> Values(string name) => inputs.Where(i => i.Key == name).Select(i => i.Value);
            public string Ys(string name) => Values(name).FirstOrDefault();
            public int YJ(string name) => Values(name).Count();
            public string Jb(string name, int index) => Values(name).ElementAtOrDefault(index);

            public SeenSet Cg()
            {
                var all = new SeenSet();
                foreach (var input in inputs)
                    if (!all.ContainsKey(input.Key))
                        all.G(input.Key, input.Value);
                return all;
            }

            public void Jf(string name, string value) => Current[name] = value;
            public void gf(string name, string value, int index) => Current[name + "#" + index] = value;

            public void CJ()
            {
                OnRow?.Invoke(this);
                Rows.Add(Current);
                Current = new Dictionary<string, string>();
            }

            public object Yb(string name) => objects.TryGetValue(name, out object value) ? value : null;

            public void JW(string name, object value)
            {
                if (value == null) objects.Remove(name);
                else objects[name] = value;
            }
        }
    }
}
