using Xunit;

// The tests share process-wide state: the devices file variable, /ggzy*.json and local ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
