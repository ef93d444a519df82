// Parallel WinForms tests crash Mono's graphics.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
