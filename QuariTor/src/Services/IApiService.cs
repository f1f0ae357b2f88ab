/*
 * Declares app-facing account, vehicle, location, settings, duration, permit and password
 * operations. Their names and types track the HTTP client's calls, but some results are reshaped.
 * GetLocations yields a plain sequence of locations instead of the list wrapper. LoginUser and
 * RefreshLogin complete without handing back any token response. Several methods are renamed, such
 * as ForgotPassword for the LostPassword route and SaveNotification for SaveNotificationSettings.
 */
using BelsaDex.Login;
using BelsaDex.Vehicle;
using BelsaDex.Location;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelsaDex.CreditCard;
using BelsaDex.Contact;
using BelsaDex.Tariff;
using BelsaDex.Account;
using BelsaDex.Portal;
using BelsaDex.Duration;
using BelsaDex;

namespace QuariTor.Services
{
    public interface IApiService
    {
        #region Public Methods

        Task RegisterUser(RegisterBindingModel user);
        /// <summary>
        /// Takes the same form-field dictionary that the /token calls post. No response value
        /// reaches the caller.
        /// </summary>
        Task LoginUser(Dictionary<string, string> user);
        Task RefreshLogin(Dictionary<string, string> user);
        Task LogOutUser();
        Task<VehicleModel> AddVehicle(VehicleModel vehicle);
        Task<VehicleListModel> GetVehicles();
        /// <summary>
        /// Returns a sequence of LocationModel rather than the LocationListModel wrapper that the
        /// HTTP call yields.
        /// </summary>
        Task<IEnumerable<LocationModel>> GetLocations();
        Task<LocationListModel> GetAllLocationsWithRecent();
        Task<ChangePasswordResponseModel> ChangePassword(ChangePasswordBindingModel model);
        Task<NotificationSettingsModel> SaveNotification(NotificationSettingsModel notif);
        Task<NotificationSettingsModel> GetNotification();
        Task<DefaultSettingsModel> GetDefaultSettings();
        Task<List<DurationModel>> GetDurationsList(PermitDisplayModel permit);
        Task<DefaultSettingsModel> SaveDefaultSettings(DefaultSettingsModel defaultSettings);
        Task<IEnumerable<PermitDisplayModel>> GetAllPermits();
        Task<ForgotPasswordModel> ForgotPassword(ForgotPasswordModel model);
        Task<ResetPasswordModel> ResetPassword(ResetPasswordModel model);

        /// <summary>
        /// Uses the same LocationModel input as the proximity route and returns its list wrapper
        /// unchanged.
        /// </summary>
        Task<LocationListModel> GetLocationByProximity(LocationModel locationModel);

        #endregion
    }
}
