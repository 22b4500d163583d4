using Xunit;

// The program keeps each unit's databases in static state: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
