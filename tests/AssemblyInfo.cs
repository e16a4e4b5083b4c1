// The parts keep process-wide state (Insights' Core, the app's engine, HOME): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
