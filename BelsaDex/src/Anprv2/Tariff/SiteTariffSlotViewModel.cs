/*
 * Declares an empty class with no members or behaviour of its own.
 */
namespace BelsaDex.Anprv2.Tariff
{
    public class SiteTariffSlotViewModel
    {
    }
}
