/*
 * Holds one hosted payment session for a permit purchase. The constructor takes the session ID and
 * iframe URL from the init response and keeps the permit, vehicle, location and block to save
 * later. After the payment page finishes, SessionQuery asks the iframe service for the session's
 * outcome. Only on success does it save the permit for that session through
 * SavePermitAfterPayment. Every outcome, including thrown exceptions, comes back as an
 * AdvamResultModel whose Error is null only when both the query and the save succeeded.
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
    public class AdvamIFrameViewModelIOS : BaseViewModel
    {
        INavigation _navigation;
        private AdvamWebBankSessionInitResponse _advamWebBankSessionInitResponse;
        private string _sessionId;
        private string _returnUrl;
        private string _source;
        private PermitModel _permitModel;
        private VehicleModel _vehicleModel;
        private LocationModel _locationModel;
        private int? _blockId;
        private readonly IPermitService _permitService;

        public INavigation NavigationVm
        {
            get => _navigation;
            set { _navigation = value; OnPropertyChanged(nameof(NavigationVm)); }
        }

        public string SessionId
        {
            get => _sessionId;
            set { _sessionId = value; OnPropertyChanged(nameof(SessionId)); }
        }

        public string ReturnUrl
        {
            get => _returnUrl;
            set { _returnUrl = value; OnPropertyChanged(nameof(ReturnUrl)); }
        }

        public string Source
        {
            get => _source;
            set { _source = value; OnPropertyChanged(nameof(Source)); }
        }

        private readonly IAdvamIFrameService _advamIFrameService;
        public AdvamIFrameViewModelIOS(INavigation navigation, AdvamWebBankSessionInitResponse advamWebBankSessionInitResponse, PermitModel permitModel, VehicleModel vehicleModel, LocationModel locationModel, int? blockId, IPermitService permitService, IAdvamIFrameService advamIFrameService)
        {
            _navigation = navigation;
            _advamWebBankSessionInitResponse = advamWebBankSessionInitResponse;
            _permitService = permitService;
            _advamIFrameService = advamIFrameService;
            PermitModel = permitModel;
            LocationModel = locationModel;
            VehicleModel = vehicleModel;
            BlockId = blockId;

            // The init response is dereferenced here, so it must not be null; Source carries the
            // URL the view loads.
            SessionId = _advamWebBankSessionInitResponse.SessionId;
            Source = _advamWebBankSessionInitResponse.RowIFrameUrlWithEncodedSessionID;
        }

        public PermitModel PermitModel
        {
            get => _permitModel;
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
        /// The ID arrives as an object and is turned into text. A null argument throws inside the
        /// try and, like any other exception here, comes back as the "Error in getting transaction
        /// details" result instead of propagating.
        /// </summary>
        public async Task<AdvamResultModel> SessionQuery(object sessionId)
        {
            try
            {
                var sessionIdToQuery = sessionId.ToString();
                if (string.IsNullOrWhiteSpace(sessionIdToQuery))
                {
                    return new AdvamResultModel { Error = "session ID empty - cannot make a session query" };
                }

                var result =
                    await _advamIFrameService.AdvamIFrameSessionQuery(
                        new AdvamIFrameSessionQueryRequestModel { SessionId = sessionIdToQuery });

                // A null reply from the service is reported as a failed query, separate from a
                // reply that reports a failed payment.
                if (result == null)
                {
                    return new AdvamResultModel { Error = $"session query with session ID {sessionIdToQuery} failed" };
                }

                // An unsuccessful reply returns the ADVAM error text and session status; a
                // "Cancelled" status, compared ignoring case, yields a result of the same form.
                if (!result.Success)
                {
                    if (result.SessionStatus.Equals("Cancelled", StringComparison.OrdinalIgnoreCase))
                    {
                        return new AdvamResultModel
                        {
                            Error =
                                $"payment with session ID {sessionIdToQuery} failed at ADVAM, {result.ErrorText}",
                            Status = result.SessionStatus
                        };
                    }

                    return new AdvamResultModel
                    {
                        Error = $"payment with session ID {sessionIdToQuery} failed at ADVAM, {result.ErrorText}",
                        Status = result.SessionStatus
                    };
                }

                // The permit is saved only after the session reports success. A save failure is
                // rethrown by SavePermitAfterPayment and ends in the catch below, so the caller
                // gets the transaction-details error though the session query itself succeeded.
                await SavePermitAfterPayment(sessionIdToQuery);
                return new AdvamResultModel { Error = null };

            }
            catch (Exception)
            {
                Console.WriteLine($"Failed to run session query! - {sessionId}");
                return new AdvamResultModel { Error = $"Error in getting transaction details - {sessionId}" };
            }
        }

        /// <summary>
        /// Logs the exception to the console and rethrows it so SessionQuery turns it into an error
        /// result.
        /// </summary>
        private async Task SavePermitAfterPayment(string sessionIdToQuery)
        {
            try
            {
                await _advamIFrameService.SavePermitOnSuccessfulPayment(_permitModel, _vehicleModel, _locationModel, sessionIdToQuery, _blockId);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e);
                throw;
            }
        }
    }
}
