using Xunit;

// The engine stand-in's scene, clock and data folder are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
