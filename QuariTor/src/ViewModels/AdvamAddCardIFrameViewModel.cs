/*
 * Drives a card-entry web session: the constructor takes the session ID and iframe URL from the
 * session-init response and exposes them as bindable properties. SessionQuery, given a session ID,
 * asks the iframe service for that session's outcome and, on success, has the same service save
 * the card. Every path returns an AdvamResultModel, and its Error is null only when both the query
 * and the save succeed.
 */
using System;
using System.Threading.Tasks;
using QuariTor.Services;
using BelsaDex.Advam;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{
    public class AdvamAddCardIFrameViewModel : BaseViewModel
    {
        INavigation _navigation;
        AdvamWebBankSessionInitResponse _advamWebBankSessionInitResponse;
        string _sessionId;
        UrlWebViewSource _source;
        string _returnUrl;
        bool _fromRegister;
        private readonly IAdvamIFrameService _advamIFrameService;

        // For navigation of current displayed modal IFrame web page (AND!!! back navigation) - must be same
        public INavigation NavigationVm
        {
            get
            {
                return _navigation;
            }
            set
            {
                // Unlike the SetProperty setters elsewhere, these setters raise PropertyChanged on
                // every assignment, even when the value is unchanged.
                _navigation = value;
                OnPropertyChanged();
            }
        }


        public string SessionId
        {
            get
            {
                return _sessionId;
            }
            set
            {
                _sessionId = value;
                OnPropertyChanged();
            }
        }

        public UrlWebViewSource Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                OnPropertyChanged();
            }
        }

        public string ReturnUrl
        {
            get
            {
                return _returnUrl;
            }
            set
            {
                _returnUrl = value;
                OnPropertyChanged();
            }
        }

        public bool FromRegister
        {
            get
            {
                return _fromRegister;
            }
            set
            {
                _fromRegister = value;
                OnPropertyChanged();
            }
        }

        public AdvamAddCardIFrameViewModel(INavigation navigation, AdvamWebBankSessionInitResponse advamWebBankSessionInitResponse, IAdvamIFrameService advamIFrameService)
        {
            _navigation = navigation;
            _advamIFrameService = advamIFrameService;
            _advamWebBankSessionInitResponse = advamWebBankSessionInitResponse;

            // SessionId and Source are set from the init response only here; Source is a
            // UrlWebViewSource, the type a Xamarin.Forms WebView loads from.
            SessionId = advamWebBankSessionInitResponse.SessionId;
            Source = new UrlWebViewSource { Url = _advamWebBankSessionInitResponse.RowIFrameUrlWithEncodedSessionID };
        }

        /// <summary>
        /// session query - success = Saving of Card (OR return false)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public async Task<AdvamResultModel> SessionQuery(string sessionId)
        {
            try
            {
                // A null, empty or whitespace ID returns an error without calling the service.
                if (string.IsNullOrWhiteSpace(sessionId))
                {
                    return new AdvamResultModel { Error = "session ID empty - cannot make a session query" };
                }
                var sessionQuery = new AdvamIFrameSessionQueryRequestModel { SessionId = sessionId };

                // Uses the sessionId argument, not the SessionId property, so a caller can query a
                // session other than the one this page was built for.
                AdvamSessionQueryResultModel sessionQueryResponse = await this._advamIFrameService.AdvamIFrameSessionQuery(sessionQuery);

                if (sessionQueryResponse == null)
                {
                    return new AdvamResultModel { Error = $"session query with session ID {sessionId} failed" };
                }

                // Both branches build the same result, so a cancelled status and any other failed
                // status each return the service's ErrorText, with SessionStatus kept in Status
                // for the caller.
                if (!sessionQueryResponse.Success)
                {
                    // A null SessionStatus throws here and lands in the catch below, giving the
                    // generic error instead.
                    if (sessionQueryResponse.SessionStatus.Equals("Cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        return new AdvamResultModel { Error = $"insert card with session ID {sessionId} failed at ADVAM, " + sessionQueryResponse.ErrorText, Status = sessionQueryResponse.SessionStatus };
                    }
                    else
                    {
                        return new AdvamResultModel { Error = $"insert card with session ID {sessionId} failed at ADVAM, " + sessionQueryResponse.ErrorText, Status = sessionQueryResponse.SessionStatus };
                    }
                }

                // Success, saving of a card
                var insertCardResult = await SaveCreditCardAfterAdvamCardInsert(sessionQueryResponse);
                if (!insertCardResult.Success)
                {
                    return new AdvamResultModel { Error = "Error in saving credit card in App DB - \n" + insertCardResult?.ErrorMessage };
                }

                // A null Error marks success; Status stays unset on this path.
                return new AdvamResultModel { Error = null };
            }
            catch (Exception e)
            {
                // Any exception ends here, including one rethrown from the save step; the result
                // carries only the session ID, not the exception text.
                Console.WriteLine("Failed to run session query! - " + sessionId);
                return new AdvamResultModel { Error = "Error in getting credit card details from Advam - " + sessionId };
            }
        }

        /// <summary>
        /// Save a card after successful insert using Advam
        ///         - Card Number
        ///         - Advam web bank session ID
        /// </summary>
        /// <param name="sessionQueryResponse"></param>
        /// <returns></returns>
        private async Task<AdvamInsertCreditCardResultModel> SaveCreditCardAfterAdvamCardInsert(AdvamSessionQueryResultModel sessionQueryResponse)
        {
            try
            {
                return await this._advamIFrameService.SaveCreditCardAfterAdvamCardInsert(sessionQueryResponse);
            }
            catch (Exception e)
            {
                // Logs and rethrows unchanged, so SessionQuery's catch still turns the failure
                // into its generic error result.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
