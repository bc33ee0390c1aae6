// Tests create controls, and the Mono test host can crash when they run in parallel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
