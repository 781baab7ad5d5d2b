// The library keeps process-wide state (NORSAVANServerInstance.Server, the node type catalogue,
// NORSAVAN_CLOUD_URL), so the test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
