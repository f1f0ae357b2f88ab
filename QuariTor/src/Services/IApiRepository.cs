/*
 * Describes the backend HTTP API as a Refit interface, and Refit supplies the implementation. Each
 * method's attribute gives the HTTP verb and relative route. Each [Body] parameter is sent as the
 * request body, serialized as JSON unless form encoding is specified, and the awaited task yields
 * the deserialized response. Most calls carry a Bearer Authorization header; registration,
 * password recovery and the two /token calls do not.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelsaDex.Login;
using Refit;
using BelsaDex.Vehicle;
using BelsaDex.Location;
using BelsaDex.CreditCard;
using BelsaDex.Contact;
using BelsaDex;
using BelsaDex.Tariff;
using BelsaDex.Account;
using BelsaDex.Portal;
using BelsaDex.Duration;
using BelsaDex.Advam;

namespace QuariTor.Services
{
    public interface IApiRepository
    {
        #region Public Methods

        /// <summary>
        /// The header attribute holds only the Bearer scheme and no token. The same attribute
        /// precedes each authenticated call below.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Get("/api/Account/Logout")] Task LogOutUser();
        /// <summary>
        /// The query string is fixed in the route, so this request always sends creditCardId with
        /// the literal text null.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Get("/api/Contact/GetDefaultSettings?creditCardId=null")] Task<DefaultSettingsModel> GetDefaultSettings();
        [Headers("Authorization: Bearer ")]
        [Post("/api/Contact/SaveDefaultSettings")] Task<DefaultSettingsModel> SaveDefaultSettings([Body] DefaultSettingsModel defaultSettings);
        [Headers("Authorization: Bearer ")]
        [Post("/api/Account/ChangePasswordValnelor")] Task<ChangePasswordResponseModel> ChangePassword([Body] ChangePasswordBindingModel model);
        /// <summary>
        /// Registration is sent without an Authorization header.
        /// </summary>
        [Post("/api/account/register")] Task RegisterUser([Body] RegisterBindingModel user);
        /// <summary>
        /// Despite the method name, this route returns only active permits; GetAllPermits below
        /// fetches the full list.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Get("/api/permit/GetAllActivePermits")] Task<PermitDisplayListModel> GetPermits();
        [Headers("Authorization: Bearer ")]
        [Get("/api/permit/GetAllPermits")] Task<PermitDisplayListModel> GetAllPermits();
        /// <summary>
        /// Posts a request model and returns a populated PermitModel. Saving goes through
        /// SavePermit or the payment-wrapper routes further down.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/permit/GetNewPermit")] Task<PermitModel> GetNewPermit([Body] NewPermitRequestModel newpermit);
        [Headers("Authorization: Bearer ")]
        [Post("/api/permit/savenewpermit")] Task<NewPermitModelbase> SavePermit([Body] NewPermitModelbase permit);
        /// <summary>
        /// Posts a NewPermitModelbase, the same type SavePermit sends, to a user route and receives
        /// the choose-times model.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/user/GetChooseTimesModel")] Task<ChooseTimesModel> GetChooseTimesModel([Body] NewPermitModelbase modelbase);
        [Headers("Authorization: Bearer ")]
        [Post("/api/vehicle/savevehicle")] Task<VehicleModel> AddVehicle([Body] VehicleModel vehicle);
        /// <summary>
        /// Posts a permit display model and receives the list of durations for it.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/user/GetDurationList")] Task<List<DurationModel>> GetDurationList([Body] PermitDisplayModel permit);
        [Headers("Authorization: Bearer ")]
        [Get("/api/vehicle/getallvehicles")] Task<VehicleListModel> GetVehicles();
        /// <summary>
        /// Deletion posts to a DeactivateVehicle route, and the response has the same
        /// DeleteVehicleModel type as the request.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/Vehicle/DeactivateVehicle")] Task<DeleteVehicleModel> DeleteVehicle([Body] DeleteVehicleModel vehicleModel);
        [Headers("Authorization: Bearer ")]
        [Get("/api/Location/GetAllLocations")] Task<LocationListModel> GetLocations();
        [Headers("Authorization: Bearer ")]
        [Get("/api/Location/GetAllLocationsWithRecent")] Task<LocationListModel> GetAllLocationsWithRecent();
        /// <summary>
        /// This is a POST because the caller's LocationModel travels in the request body.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/Location/GetAllLocationsByProximity")] Task<LocationListModel> GetAllLocationsByProximity([Body] LocationModel location);
        [Headers("Authorization: Bearer ")]
        [Post("/api/CreditCard/SaveCreditCard")] Task<CreditCardModel> AddCreditCard([Body] CreditCardModel card);
        [Headers("Authorization: Bearer ")]
        [Get("/api/CreditCard/GetCreditCardList")] Task<CreditCardListModel> GetCreditCards();
        /// <summary>
        /// Card deletion also posts to a Deactivate route and gets back the same model type it
        /// sent.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/CreditCard/DeactivateCreditCard")] Task<DeleteCreditCardModel> DeleteCreditCard([Body] DeleteCreditCardModel card);
        [Headers("Authorization: Bearer ")]
        [Get("/api/Contact/GetNotificationSettings")] Task<NotificationSettingsModel> GetNotificationSettings();
        /// <summary>
        /// LostPassword and ResetPassword are sent without an Authorization header.
        /// </summary>
        [Post("/api/Account/LostPassword")] Task<ForgotPasswordModel> LostPassword([Body] ForgotPasswordModel forgotpwd);
        [Post("/api/Account/ResetPassword")] Task<ResetPasswordModel> ResetPassword([Body] ResetPasswordModel model);
        [Headers("Authorization: Bearer ")]
        [Post("/api/Contact/SaveNotificationSettings")] Task<NotificationSettingsModel> SaveNotificationSettings([Body] NotificationSettingsModel notificationSettings);
        /// <summary>
        /// Both login calls post a form-url-encoded dictionary to the same /token route and return
        /// the raw response as a string-keyed dictionary. Neither sends an Authorization header.
        /// The two calls differ only in the fields the caller places in the dictionary.
        /// </summary>
        [Post("/token")] Task<Dictionary<string, object>> LoginUser([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> user);
        [Post("/token")] Task<Dictionary<string, object>> RefreshLogin([Body(BodySerializationMethod.UrlEncoded)] Dictionary<string, string> user);

        /// <summary>
        /// The AdvamWrapper routes below form the server side of the payment-frame flow: get a
        /// session id, query its result, then save the permit or the inserted card.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/IFrameSessionID")] Task<AdvamWebBankSessionInitResponse> GetIFrameSessionID([Body] AdvamWebBankSessionInitParams sessionInitParams);

        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/AdvamIFrameSessionQuery")] Task<AdvamSessionQueryResultModel> AdvamIFrameSessionQuery([Body] AdvamIFrameSessionQueryRequestModel advamIFrameSessionQueryRequestModel);

        /// <summary>
        /// Sends and returns NewPermitModelbase, the same type used by savenewpermit.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/SavePermitOnSuccessfulPayment")] Task<NewPermitModelbase> SavePermitOnSuccessfulPayment([Body] NewPermitModelbase newPermitModelbase);

        /// <summary>
        /// The method name and route differ: GetIFrameSessionIDInsertCard posts to
        /// InsertCreditCardOnly.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/InsertCreditCardOnly")] Task<AdvamWebBankSessionInitResponse> GetIFrameSessionIDInsertCard([Body] AdvamWebBankSessionInitParams sessionInitParams);
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/SaveCreditCardAfterAdvamCardInsert")] Task<AdvamInsertCreditCardResultModel> SaveCreditCardAfterAdvamCardInsert([Body] AdvamSessionQueryResultModel sessionQueryResponse);

        /// <summary>
        /// GetLoadedIFrameSessionID posts to the IFrameSessionIDLoad route.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/IFrameSessionIDLoad")] Task<AdvamWebBankSessionInitResponse> GetLoadedIFrameSessionID([Body] AdvamWebBankSessionInitParams sessionInitParams);

        /// <summary>
        /// The method name differs from its route, SavePermitWithNoPayment. It sends and returns
        /// NewPermitModelbase, like SavePermitOnSuccessfulPayment.
        /// </summary>
        [Headers("Authorization: Bearer ")]
        [Post("/api/AdvamWrapper/SavePermitWithNoPayment")] Task<NewPermitModelbase> SavePermitHelperNoPayment([Body] NewPermitModelbase newPermitModelbase);

        #endregion
    }
}
