namespace QuariTor.Helpers
{
    /// <summary>
    /// SetProperty and OnPropertyChanged for the view models, from MvvmHelpers.
    /// </summary>
    public class ObservableObject : MvvmHelpers.ObservableObject
    {
    }
}
