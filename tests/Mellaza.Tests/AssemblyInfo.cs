using Xunit;

// The tests set the program's static settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
