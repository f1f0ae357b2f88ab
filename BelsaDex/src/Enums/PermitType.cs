/*
 * Permit length class; an unset value holds ShortTerm, which is 0.
 */
namespace BelsaDex.Enums
{
    public enum PermitType
    {
        ShortTerm = 0,
        LongTerm = 1
    }   
}
