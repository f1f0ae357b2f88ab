/*
 * Card brand values: VISA is 0, MasterCard 1, Maestro 2, and Unknown is explicitly 4.
 */
namespace QuariTor.Helpers
{
    public enum  CardTypeValidation
    {
        VISA,
        MasterCard,
        Maestro,
        Unknown = 4
    }
}
