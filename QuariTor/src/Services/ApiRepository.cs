/*
 * Guards remote calls made through an inner IApiRepository before passing them on. Most methods
 * first raise ApiException when the device reports no connection, then await the inner call. For
 * checked responses, they raise ApiException with the server's error text when Succeeded is false.
 * Location lists, login and refresh dictionaries, duration lists, notification settings,
 * registration and logout pass the inner result through without that success check. The iframe
 * session, card-insert and payment-linked permit-save methods also write any exception to the
 * console before rethrowing it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Plugin.Connectivity;

using BelsaDex.Account;
using BelsaDex;
using BelsaDex.Login;
using BelsaDex.CreditCard;
using BelsaDex.Contact;
using BelsaDex.Vehicle;
using BelsaDex.Tariff;
using BelsaDex.Location;
using BelsaDex.Portal;
using BelsaDex.Advam;
using BelsaDex.Duration;

using Refit;

namespace QuariTor.Services
{
    public class ApiRepository : IApiRepository
    {
		/// <summary>
		/// The object that performs the actual requests; this class adds only checks around it.
		/// </summary>
		readonly IApiRepository _apiAdapter;

		public ApiRepository (IApiRepository apiAdapter)
		{
			_apiAdapter = apiAdapter;
		}			

		/// <summary>
		/// Not async, so the offline check throws straight to the caller at call time instead of
		/// inside the returned task; the same holds for GetDurationList, GetNotificationSettings
		/// and LogOutUser.
		/// </summary>
		public Task RegisterUser (RegisterBindingModel user)
		{
			ThrowIfOfline ();
			return _apiAdapter.RegisterUser (user); 
		}

		public async Task<VehicleModel> AddVehicle (VehicleModel vehicle)
		{	
			ThrowIfOfline ();
			var result = await _apiAdapter.AddVehicle (vehicle);
			// ThrowIfFailed returns its argument only for chaining; when Succeeded is true, the
			// awaited result is returned as it came.
			result.ThrowIfFailed ();
			return result;
		}

		public Task<List<DurationModel>> GetDurationList (PermitDisplayModel permit)
		{
			ThrowIfOfline ();
			return _apiAdapter.GetDurationList (permit);
		}
		public async Task<VehicleListModel> GetVehicles ()
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.GetVehicles ();
			result.ThrowIfFailed ();
			return result;
		}

		/// <summary>
		/// Plain permit save, checked for success but not logged, unlike the payment-linked saves
		/// further down.
		/// </summary>
		public async Task<NewPermitModelbase> SavePermit (NewPermitModelbase permit)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.SavePermit (permit);
			result.ThrowIfFailed ();
			return result;
		}

		public async Task<DeleteVehicleModel> DeleteVehicle (DeleteVehicleModel vehicleModel)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.DeleteVehicle (vehicleModel);
			result.ThrowIfFailed ();
			return result;
		}

		/// <summary>
		/// Routes to the same inner DeleteCreditCard call as the DeleteCreditCard method below.
		/// </summary>
		public async Task<DeleteCreditCardModel> DeleteCard (DeleteCreditCardModel cardModel)
		{	
			ThrowIfOfline ();
			var result = await _apiAdapter.DeleteCreditCard (cardModel);
			result.ThrowIfFailed ();
			return result;
		}

		public async Task<PermitDisplayListModel> GetPermits ()
		{	
			ThrowIfOfline ();
			var result = await _apiAdapter.GetPermits ();
			result.ThrowIfFailed ();
			return result;
		}

		/// <summary>
		/// There is no ThrowIfFailed here or in the other two location calls, so the list comes
		/// back without a success check.
		/// </summary>
		public async Task<LocationListModel> GetLocations()
		{
			ThrowIfOfline();
			return await _apiAdapter.GetLocations();
		}

		public async Task<LocationListModel> GetAllLocationsWithRecent()
		{
			ThrowIfOfline();
			return await _apiAdapter.GetAllLocationsWithRecent();
		}
		public async Task<LocationListModel> GetAllLocationsByProximity(LocationModel location)
		{
			ThrowIfOfline();
			return await _apiAdapter.GetAllLocationsByProximity(location);
		}

		public async Task<PermitModel> GetNewPermit(NewPermitRequestModel newpermit)
		{
			ThrowIfOfline();
			var result = await _apiAdapter.GetNewPermit(newpermit);
			result.ThrowIfFailed();
			return result;
		}

		public async Task<CreditCardModel> AddCreditCard(CreditCardModel card)
		{
			var result = await _apiAdapter.AddCreditCard(card);
			result.ThrowIfFailed();
			return result;
		}

		public async Task<CreditCardListModel> GetCreditCards()
		{
			ThrowIfOfline();
			var result = await _apiAdapter.GetCreditCards();
			result.ThrowIfFailed();
			return result;
		}

		public async Task<DeleteCreditCardModel> DeleteCreditCard([Body]DeleteCreditCardModel card)
		{
			ThrowIfOfline();
			var result = await _apiAdapter.DeleteCreditCard(card);
			result.ThrowIfFailed();
			return result;
		}

		/// <summary>
		/// Returns the raw dictionary; ApiService reads access_token, userName and refresh_token
		/// from it.
		/// </summary>
		public async Task<Dictionary<string, object>> LoginUser(Dictionary<string,string> user)
		{
			ThrowIfOfline();
			return await _apiAdapter.LoginUser (user);
		}

		public async Task<Dictionary<string, object>> RefreshLogin(Dictionary<string,string> user)
		{
			ThrowIfOfline();
			return  await _apiAdapter.RefreshLogin (user);
		}

		public async Task<ChangePasswordResponseModel> ChangePassword(ChangePasswordBindingModel model)
		{
			ThrowIfOfline();
			var result = await _apiAdapter.ChangePassword(model);
			result.ThrowIfFailed();
			return result;
		}

		public async Task<NotificationSettingsModel> SaveNotificationSettings(NotificationSettingsModel model)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.SaveNotificationSettings(model);
			result.ThrowIfFailed();
			return result;
		}

		public Task<NotificationSettingsModel> GetNotificationSettings()
		{
			ThrowIfOfline ();
			return _apiAdapter.GetNotificationSettings ();
		}

		public Task LogOutUser()
		{
			ThrowIfOfline ();
			return _apiAdapter.LogOutUser ();
		}

		public async Task<DefaultSettingsModel> GetDefaultSettings()
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.GetDefaultSettings ();
			result.ThrowIfFailed();
			return result;
		}

		public async Task<DefaultSettingsModel> SaveDefaultSettings(DefaultSettingsModel defaultSettings)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.SaveDefaultSettings(defaultSettings);
			result.ThrowIfFailed();
			return result;
		}

		public async Task<PermitDisplayListModel> GetAllPermits()
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.GetAllPermits ();
			result.ThrowIfFailed ();
			return result;
		}

		public async Task<ForgotPasswordModel> LostPassword(ForgotPasswordModel model)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.LostPassword (model);
			result.ThrowIfFailed ();
			return result;
		}

		public async Task<ResetPasswordModel> ResetPassword([Body]ResetPasswordModel model)
		{
			ThrowIfOfline ();
			var result = await _apiAdapter.ResetPassword (model);
			result.ThrowIfFailed ();
			return result;
		}

		/// <summary>
		/// Static so every method can run the same check before sending; IsConnected is read fresh
		/// on each call, and the message is the only detail the exception carries.
		/// </summary>
		public static void ThrowIfOfline()
		{
			if (CrossConnectivity.Current.IsConnected == false)
			{
				throw new ApiException("No Internet connection! Please check internet connection");
			}
		}

	
		/// <summary>
		/// Same offline and success checks as the other ModelBase calls.
		/// </summary>
		public async Task<ChooseTimesModel> GetChooseTimesModel(NewPermitModelbase model)
		{
			ThrowIfOfline();
			var result = await _apiAdapter.GetChooseTimesModel(model);
			result.ThrowIfFailed();
			return result;
		}

		/// <summary>
		/// The catch only logs; the bare throw keeps the original stack trace. AdvamIFrameService
		/// then turns this failure into a null result.
		/// </summary>
		public async Task<AdvamWebBankSessionInitResponse> GetIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.GetIFrameSessionID(sessionInitParams);
				result.ThrowIfFailed();
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}

		/// <summary>
		/// A false Succeeded on the query result becomes an exception here, which the service layer
		/// then reports as null.
		/// </summary>
		public async Task<AdvamSessionQueryResultModel> AdvamIFrameSessionQuery(AdvamIFrameSessionQueryRequestModel advamIFrameSessionQueryRequestModel)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.AdvamIFrameSessionQuery(advamIFrameSessionQueryRequestModel);
				result.ThrowIfFailed();
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}


		/// <summary>
		/// AdvamIFrameService reads PermitEndDate from the model returned here when it updates an
		/// extended permit.
		/// </summary>
		public async Task<NewPermitModelbase> SavePermitOnSuccessfulPayment(NewPermitModelbase newPermitModelbase)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.SavePermitOnSuccessfulPayment(newPermitModelbase);
				result.ThrowIfFailed();
				return result;

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}

		/// <summary>
		/// Session for card insertion, checked and logged the same way as the payment session.
		/// </summary>
		public async Task<AdvamWebBankSessionInitResponse> GetIFrameSessionIDInsertCard(AdvamWebBankSessionInitParams sessionInitParams)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.GetIFrameSessionIDInsertCard(sessionInitParams);
				result.ThrowIfFailed();
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}

		/// <summary>
		/// A failure here reaches callers of AdvamIFrameService as an exception, not as a null.
		/// </summary>
		public async Task<AdvamInsertCreditCardResultModel> SaveCreditCardAfterAdvamCardInsert(AdvamSessionQueryResultModel sessionQueryResponse)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.SaveCreditCardAfterAdvamCardInsert(sessionQueryResponse);
				result.ThrowIfFailed();
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}

		public async Task<AdvamWebBankSessionInitResponse> GetLoadedIFrameSessionID(AdvamWebBankSessionInitParams sessionInitParams)
		{

			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.GetLoadedIFrameSessionID(sessionInitParams);
				result.ThrowIfFailed();
				return result;
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}

		}

		/// <summary>
		/// Counterpart of SavePermitOnSuccessfulPayment for permits saved without a payment
		/// session, with the same checks and logging.
		/// </summary>
		public async Task<NewPermitModelbase> SavePermitHelperNoPayment(NewPermitModelbase newPermitModelbase)
		{
			try
			{
				ThrowIfOfline();
				var result = await _apiAdapter.SavePermitHelperNoPayment(newPermitModelbase);
				result.ThrowIfFailed();
				return result;

			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				throw;
			}
		}
	}
}
