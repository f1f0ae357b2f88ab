// The app keeps process-wide state (Application.Current, MessagingCenter, the popup stack, the
// device plugins), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
