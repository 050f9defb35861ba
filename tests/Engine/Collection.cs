using Xunit;

// The engine's world is static: tests that use it run one at a time.
[CollectionDefinition("World", DisableParallelization = true)]
public class WorldCollection { }
