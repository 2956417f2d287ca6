using dvo160b;
using Xunit;

namespace Backend.Tests.Dvo160b
{
    public class CommandLineParserTests
    {
        // Declares options the way the daemon's command line does: a flag, an option with a
        // required value and an option with an optional value and no short name.
        private static OptionSet CreateOptions()
        {
            OptionSet options = new OptionSet();
            options.AddOption(new OptionBuilder().WithLongName("help").WithDescription("Display this help and exit.").Create("h"));
            options.AddOption(new OptionBuilder().WithLongName("port").HasArg().WithArgName("port").WithDescription("The port number.").Create("P"));
            options.AddOption(new OptionBuilder().WithLongName("test").HasArg().WithArgName("Database").HasOptionalArg().WithDescription("The database to test.").Create());
            return options;
        }

        [Fact]
        public void ParsesDeclaredOptions()
        {
            CommandLine commandLine = new CommandLineParser().Parse(CreateOptions(), new[] { "--port", "-5", "stray", "--test", "-h" });

            Assert.True(commandLine.HasOption("h"));
            Assert.True(commandLine.HasOption("P"));
            Assert.Equal("-5", commandLine.GetOptionValue("P"));
            Assert.Equal("-5", commandLine.GetOptionValue("port"));
            Assert.True(commandLine.HasOption("test"));
            Assert.Null(commandLine.GetOptionValue("test"));
        }

        [Fact]
        public void RejectsUnknownOptionsAndMissingValues()
        {
            CommandLineParser parser = new CommandLineParser();

            CommandLineException unknown = Assert.Throws<CommandLineException>(() => parser.Parse(CreateOptions(), new[] { "-x" }));
            Assert.Contains("-x", unknown.Message);
            CommandLineException missing = Assert.Throws<CommandLineException>(() => parser.Parse(CreateOptions(), new[] { "-P", "-h" }));
            Assert.Contains("-P", missing.Message);
            Assert.Throws<CommandLineException>(() => parser.Parse(CreateOptions(), new[] { "-P" }));
        }

        [Fact]
        public void ParsingAgainClearsEarlierValues()
        {
            OptionSet options = CreateOptions();
            CommandLineParser parser = new CommandLineParser();
            parser.Parse(options, new[] { "-P", "3306" });

            CommandLine commandLine = parser.Parse(options, new[] { "-P", "3307" });

            Assert.Equal("3307", commandLine.GetOptionValue("P"));
        }
    }
}
