namespace QuariTor.Helpers
{
    /// <summary>
    /// An observable list that adds or replaces many items with one change notice, from
    /// MvvmHelpers.
    /// </summary>
    public class ObservableRangeCollection<T> : MvvmHelpers.ObservableRangeCollection<T>
    {
    }
}
