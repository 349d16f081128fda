using Xunit;

// The engine stand-in's state (frames, objects, scenes) is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
