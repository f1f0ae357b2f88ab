/*
 * Holds a session query result as flat properties: response code and text, session status,
 * authorisation and receipt data, card details, amount, currency, reference and dates. Nearly all
 * of these are strings. Only the parameter list is derived; every other value, including each
 * success flag, is set directly.
 */
using System;
using BelsaDex.Enums;

namespace BelsaDex.Advam
{
public class AdvamSessionQueryResultModel : ModelBase
{
    public string Parameters { get; set; }

    public string ResponseCode { get; set; }

    public string ResponseText { get; set; }

    public string SessionId { get; set; }

    public string SessionStatus { get; set; }

    public bool SuccessField { get; set; }

    /// <summary>
    /// Splits again on every read. A null Parameters gives null, and "a,,b" gives three fields, the
    /// middle one empty.
    /// </summary>
    public string[] ParametersFields => Parameters?.Split(',');
    public bool AuthorisationComplete { get; set; }

    /// <summary>
    /// A plain settable flag that is not derived from Error or ResponseCode, unlike Success on the
    /// other result models; SuccessField is a separate value set on its own.
    /// </summary>
    public bool Success { get; set; }

    public string ResponseCodeParam { get; set; }

    public string ResponseTextParam { get; set; }

    public string SystemTraceAuditNumber { get; set; }

    public string SequenceNumber { get; set; }

    public string AuthorisationNumber { get; set; }

    public string Receipt { get; set; }

    public string SettlementDate { get; set; }

    public string OriginalReceipt { get; set; }

    public string PartCardNumber { get; set; }

    public string CardType { get; set; }

    public string ExpiryMonth { get; set; }

    public string ExpiryYear { get; set; }

    public string CardHolderName { get; set; }

    public string Amount { get; set; }

    public string CurrencyCode { get; set; }

    public string Reference { get; set; }

    public string EffectiveDate { get; set; }

    public string TransactionGuid { get; set; }

    public string PanId { get; set; }

    public string Error { get; set; }
}
}
