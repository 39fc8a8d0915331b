using Xunit;

// Several tests share one database replacement and the stand-ins; run them one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
