/*
 * Holds one payment gateway session together with the permit data to save once that payment
 * succeeds. The constructor takes the session id and web-view URL from the init response and keeps
 * the permit, vehicle, location and block id in fields. SessionQuery turns its argument into a
 * string, asks the gateway service for the session result, and only on success calls
 * SavePermitAfterPayment, which hands the stored fields to the service. Any exception in that path
 * is caught in SessionQuery, so the caller always gets an AdvamResultModel and reads a null Error
 * as a saved permit.
 */
using System;
using System.Threading.Tasks;
using QuariTor.Services;
using BelsaDex.Advam;
using BelsaDex.Location;
using BelsaDex.Tariff;
using BelsaDex.Vehicle;
using Xamarin.Forms;

namespace QuariTor.ViewModels
{ 
    /// <summary>
    /// Payment variant: after the gateway page finishes, the session is queried and the permit is
    /// saved with the stored permit, vehicle, location and block id.
    /// </summary>
    public class AdvamIFrameViewModel : BaseViewModel
    {
        INavigation _navigation;
        /// <summary>
        /// Read only in the constructor, to fill SessionId and Source.
        /// </summary>
        AdvamWebBankSessionInitResponse _advamWebBankSessionInitResponse;
        string _sessionId;
        string _returnUrl;
        UrlWebViewSource _source;
        PermitModel _permitModel;

        VehicleModel _vehicleModel;
        LocationModel _locationModel;
        /// <summary>
        /// Nullable and never checked here; it reaches the service exactly as given.
        /// </summary>
        int? _blockId;

        private readonly IPermitService _permitService;
        private readonly IAdvamIFrameService _advamIFrameService;

        // For navigation of current displayed modal IFrame web page (AND!!! back navigation) - must be same
        public INavigation NavigationVm
        {
            get
            {
                return _navigation;
            }
            set {
                _navigation = value;
                OnPropertyChanged(nameof(NavigationVm));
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
                OnPropertyChanged(nameof(SessionId));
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
                OnPropertyChanged(nameof(ReturnUrl));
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
                OnPropertyChanged(nameof(Source));
            }
        }

        public PermitModel PermitModel
        {
            get => _permitModel;
            // These four values are what SavePermitAfterPayment later reads from the backing
            // fields, so a change made through these setters before the query changes what gets
            // saved.
            set => SetProperty(ref _permitModel, value);
        }

        public VehicleModel VehicleModel
        {
            get => _vehicleModel;
            set => SetProperty(ref _vehicleModel, value);
        }

        public LocationModel LocationModel
        {
            get => _locationModel;
            set => SetProperty(ref _locationModel, value);
        }

        public int? BlockId
        {
            get => _blockId;
            set => SetProperty(ref _blockId, value);
        }

        /// <summary>
        /// The init response must not be null. The permit, vehicle, location and block id are
        /// stored without any check.
        /// </summary>
        public AdvamIFrameViewModel(INavigation navigation, AdvamWebBankSessionInitResponse advamWebBankSessionInitResponse, PermitModel permitModel,
            VehicleModel vehicleModel, LocationModel locationModel, int? blockId,
            IPermitService permitService, IAdvamIFrameService advamIFrameService)
        {
            _navigation = navigation;
            _advamWebBankSessionInitResponse = advamWebBankSessionInitResponse;

            _permitService = permitService;
            _advamIFrameService = advamIFrameService;

            PermitModel = permitModel;
            LocationModel = locationModel;
            VehicleModel = vehicleModel;
            BlockId = blockId;

            // SessionQuery does not read this property; it uses whatever id its caller passes in.
            SessionId = _advamWebBankSessionInitResponse.SessionId;
            Source = new UrlWebViewSource { Url = _advamWebBankSessionInitResponse.RowIFrameUrlWithEncodedSessionID };
        }

        /// <summary>
        /// session query - success = Activation (OR return false)
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public async Task<AdvamResultModel> SessionQuery(object sessionId)
        {
            try
            {
                // A null sessionId throws at ToString and falls into the general catch, not the
                // blank-id check.
                string sessionIdToQuery = sessionId.ToString();

                if (string.IsNullOrWhiteSpace(sessionIdToQuery))
                {
                    return new AdvamResultModel { Error = "session ID empty - cannot make a session query" };
                }

                // The request carries only the id. A null response is reported as a failed query
                // instead of being thrown.
                AdvamSessionQueryResultModel sessionQueryResponse = await this._advamIFrameService.AdvamIFrameSessionQuery(new AdvamIFrameSessionQueryRequestModel { SessionId = sessionIdToQuery });
                if (sessionQueryResponse == null)
                {
                    return new AdvamResultModel { Error = $"session query with session ID {sessionIdToQuery} failed" };
                }

                if (!sessionQueryResponse.Success)
                {
                    // Both branches return the same result. A null SessionStatus throws and ends
                    // in the general catch.
                    if (sessionQueryResponse.SessionStatus.Equals("Cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        return new AdvamResultModel { Error = $"payment with session ID {sessionIdToQuery} failed at ADVAM, " + sessionQueryResponse.ErrorText, Status = sessionQueryResponse.SessionStatus };
                    }
                    else
                    {
                        return new AdvamResultModel { Error = $"payment with session ID {sessionIdToQuery} failed at ADVAM, " + sessionQueryResponse.ErrorText, Status = sessionQueryResponse.SessionStatus };
                    }
                }

                // Success, saving of a permit
                await SavePermitAfterPayment(sessionIdToQuery);
                // Reached only if SavePermitAfterPayment finished without throwing. Its Task has
                // no result, so a failed save can only show up as an exception that lands in the
                // catch below.
                return new AdvamResultModel { Error = null };

            }
            catch (Exception e)
            {
                // The catch reports only the session id; the exception detail is left out.
                Console.WriteLine(string.Format("Failed to run session query! - {0}", sessionId));
                // The message formats the original object, not the string copy. For a null
                // argument, string.Format prints it as empty text, giving "Error in getting
                // transaction details - ".
                return new AdvamResultModel { Error = string.Format("Error in getting transaction details - {0}", sessionId) };
            }
        }

        /// <summary>
        /// Save a permit after successful payment using Advam
        /// </summary>
        /// <param name="sessionIdToQuery"></param>
        /// <returns></returns>
        private async Task SavePermitAfterPayment(string sessionIdToQuery)
        {
            try
            {
                // Passes the backing fields as they are when this runs, not as they were at
                // construction. The session id is the queried string, not the SessionId property.
                await this._advamIFrameService.SavePermitOnSuccessfulPayment(_permitModel, _vehicleModel, _locationModel, sessionIdToQuery, _blockId);
            }
            catch (Exception e)
            {
                // Logs the full exception here because SessionQuery's catch logs only the id.
                Console.WriteLine(e);
                // A bare throw keeps the original stack trace. It sends the exception back into
                // SessionQuery's catch, which turns it into the generic error result.
                throw;
            }                
        }
    }
}
