using Xunit;

// The program keeps shared instances (the message singletons, the host stand-in's application and
// preferences), as the app does on its one device: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
