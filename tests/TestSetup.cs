// The engine stand-in keeps its world in statics, as the engine does: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
