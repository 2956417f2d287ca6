using Xunit;

// The programs' tests share the console, the registry and the environment of one process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
