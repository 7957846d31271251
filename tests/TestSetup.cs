using Xunit;

// Statics of the engine stand-in and the game live across tests: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
