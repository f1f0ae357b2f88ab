/*
 * Holds a user's default card and vehicle choices and works out which vehicle a picker should
 * start on, from the chosen ID or else from the vehicle list.
 */
using BelsaDex.CreditCard;
using BelsaDex.Vehicle;
using System.Linq;


namespace BelsaDex.Account
{
	public class DefaultSettingsModel : ModelBase
	{
		public int? SelectedCreditCardId { get; set; }
		public int? SelectedVehicleId { get; set; }

		public VehicleListModel VehicleListModel { get; set; }
		public CreditCardModel SelectedCreditCardModel { get; set;}
		/// <summary>
		/// With no vehicle selected, falls back to the first vehicle's Id; gives -1 when the list
		/// is null or empty, or when its first entry is null.
		/// </summary>
		public int GetInitialVehicleId => SelectedVehicleId ??
		                                  (VehicleListModel?.ListOfVehicles?.Any() == true
			                                  ? VehicleListModel?.ListOfVehicles[0]?.Id ?? -1
			                                  : -1);

		/// <summary>
		/// Vehicles with Ids 7 and 9 and no selection give index 0; a selected Id of 9 gives 1; a
		/// selected Id missing from the list gives -1; a missing model or list gives 0.
		/// </summary>
		public int GetInitialVehicleIndex => VehicleListModel?.ListOfVehicles?.FindIndex(x => x.Id == GetInitialVehicleId) ?? 0;
	}
}
