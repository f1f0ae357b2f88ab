/*
 * Turns a service charge type into the short label used in text, such as "Phone Fee" for PhoneFee
 * and "Conv Fee" for ConvinienceFee.
 */
using BelsaDex.Enums;

public static class PermitEnumHelper
{
    public static string ServiceChargeTypeName(ServiceChargeTypeEnum serviceChargeTypeEnum)
    {
        switch (serviceChargeTypeEnum)
        {
            case ServiceChargeTypeEnum.SMSConfirmation:
                return "Sms Confirmation";
            case ServiceChargeTypeEnum.SMSReminder:
                return "Sms Reminder";
            case ServiceChargeTypeEnum.ConvinienceFee:
                return "Conv Fee";
            case ServiceChargeTypeEnum.PayByText:
                return "Pay By Text";
            case ServiceChargeTypeEnum.PhoneFee:
                return "Phone Fee";
            // Any enum value not listed above yields an empty string, not an exception.
            default:
                return "";
        }
    }
}
