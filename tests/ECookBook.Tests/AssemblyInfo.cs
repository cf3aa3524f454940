using Xunit;

// The tests share one LibDal file and one synodex database.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
