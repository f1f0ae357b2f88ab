/*
 * Exposes account, vehicle, location, settings and permit operations to the app, mostly by
 * forwarding to the API repository. Login and token refresh turn the server's key-value response
 * into a ContactModel saved through the user repository. A successful password change writes the
 * new tokens onto the current user. Logout clears the local user-account cache even when the
 * server call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BelsaDex.Account;
using BelsaDex.Contact;
using BelsaDex;
using BelsaDex.Login;
using BelsaDex.Vehicle;
using BelsaDex.Location;
using BelsaDex.Tariff;
using QuariTor.Repositories;
using System.Reactive.Threading.Tasks;
using Akavache;
using BelsaDex.Duration;

namespace QuariTor.Services
{
    public class ApiService : IApiService
    {
		readonly IApiRepository _apiRepository;
		readonly IUserRepository _userRepository;

        public ApiService(IApiRepository apiRepository, IUserRepository userRepository)
        {
			_apiRepository = apiRepository;
			_userRepository = userRepository;
        }

		public Task RegisterUser (RegisterBindingModel user)
		{	
			return _apiRepository.RegisterUser (user); 
		}

		/// <summary>
		/// The three keys must be present and hold strings. A missing key throws
		/// KeyNotFoundException and a non-string value throws InvalidCastException, after the
		/// request but before anything is saved.
		/// </summary>
		public async Task LoginUser(Dictionary<string,string> user)
		{
			var keyValues = await _apiRepository.LoginUser (user);

			await _userRepository.SaveUser (new ContactModel
					{ 
						Token = (string)keyValues["access_token"],
						Mobile = (string)keyValues["userName"],
						RefreshToken = (string)keyValues["refresh_token"]
					}
				);
		}

		/// <summary>
		/// Stores the refreshed tokens the same way as LoginUser, building a ContactModel that
		/// holds only the token, mobile and refresh token fields.
		/// </summary>
		public async Task RefreshLogin(Dictionary<string,string> user)
		{
			var keyValues = await _apiRepository.RefreshLogin (user);
		
			await _userRepository.SaveUser (new ContactModel
					{ 
						Token = (string)keyValues["access_token"],
						Mobile = (string)keyValues["userName"],
						RefreshToken = (string)keyValues["refresh_token"]
					}
				);
		}	

		public async Task<VehicleModel> AddVehicle(VehicleModel vehicle)
		{		
			return await _apiRepository.AddVehicle (vehicle);
		}

		public Task<VehicleListModel> GetVehicles()
		{	
			return _apiRepository.GetVehicles ();
		}
			
		public Task<LocationListModel> GetAllLocationsWithRecent()
		{
			return _apiRepository.GetAllLocationsWithRecent();
		}

		public async Task<IEnumerable<LocationModel>> GetLocations()
		{
			// A failed request reaches the caller with its own exception.
			return (await _apiRepository.GetLocations()).ListOfLocations.AsEnumerable();
		}

		public Task<LocationListModel> GetLocationByProximity(LocationModel locationModel)
		{
			return _apiRepository.GetAllLocationsByProximity(locationModel);
		}

		public async Task<ChangePasswordResponseModel> ChangePassword(ChangePasswordBindingModel model)
		{
			var result = await _apiRepository.ChangePassword(model);

            // Tokens change only on success. The current user comes from App.UserService, its task
            // is waited on through Result, and the user is then updated and stored back.
            if (result.Succeeded)
            {
                var currentUserAsync = App.UserService.GetUser();
                currentUserAsync.Result.Token = result.AccessToken;
                currentUserAsync.Result.RefreshToken = result.RefreshToken;
                await App.UserService.SetUser(currentUserAsync.Result);
            }
		    return result;
		}

		public Task<NotificationSettingsModel> SaveNotification(NotificationSettingsModel model)
		{
			return _apiRepository.SaveNotificationSettings(model);
		}

		public Task<NotificationSettingsModel> GetNotification()
		{			
			return _apiRepository.GetNotificationSettings();
		}

		public Task<DefaultSettingsModel> GetDefaultSettings()
		{
			return _apiRepository.GetDefaultSettings ();
		}

        public Task<List<DurationModel>> GetDurationsList(PermitDisplayModel permit)
        {
            return _apiRepository.GetDurationList(permit);
        }
		public Task<DefaultSettingsModel> SaveDefaultSettings(DefaultSettingsModel defaultSettings)
		{
			return _apiRepository.SaveDefaultSettings (defaultSettings);
		}

		public async Task<IEnumerable<PermitDisplayModel>> GetAllPermits()
		{
			var permits = await _apiRepository.GetAllPermits();
			// The repository has already checked Succeeded, so only the list is handed on.
			return permits.ListOfPermits;
		}

		public async Task LogOutUser()
		{
			// Server logout errors, including the offline exception, are ignored so local sign-out
			// always continues.
			try
			{
				await _apiRepository.LogOutUser();
			}
			catch (Exception)
			{
				
			}

			// InvalidateAll removes every entry in the user-account cache, and Flush then writes
			// that state out.
			await BlobCache.UserAccount.InvalidateAll ().ToTask ();
			await BlobCache.UserAccount.Flush().ToTask();
		}

		public async Task<ForgotPasswordModel> ForgotPassword(ForgotPasswordModel model)
		{
			return await _apiRepository.LostPassword (model);
		}

        public async Task<ResetPasswordModel> ResetPassword(ResetPasswordModel model)
		{
			return await _apiRepository.ResetPassword (model);
		}
	}
}
