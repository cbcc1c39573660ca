using Xunit;

// The game keeps its state in singletons and one scene, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
