using Xunit;

// The framework keeps its provider, modules and adapters in static state, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
