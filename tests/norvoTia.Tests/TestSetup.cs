using Xunit;

// The tests that place a control on a form share one WinForms message loop and one GL stand-in
// state, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
