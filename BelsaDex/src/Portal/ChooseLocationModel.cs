/*
 * Joins location and vehicle lists with shared permit state to choose which vehicle starts
 * selected and whether the page details show.
 */
using BelsaDex.Location;
using BelsaDex.Vehicle;
using System.Linq;

namespace BelsaDex.Portal
{
    public class ChooseLocationModel : NewPermitModelbase
    {
        public LocationListModel LocationListModel { get; set; }
        public VehicleListModel VehicleListModel { get; set; }
        public bool HasVehicle { get; set; }
        public bool HasCreditCard { get; set; }

        /// <summary>
        /// SelectedVehicleId wins when set; otherwise the first vehicle's Id, or 0 for a null or
        /// empty list, e.g. Ids 7, 9 give 7.
        /// </summary>
        public int GetInitialVehicleId => SelectedVehicleId ?? (VehicleListModel?.ListOfVehicles?.Any() == true ?
                                    VehicleListModel?.ListOfVehicles[0]?.Id ?? 0 : 0);

        /// <summary>
        /// Gives -1 when no vehicle matches, including the 0 fallback; needs a non-null list.
        /// </summary>
        public int GetInitialVehicleIndex => VehicleListModel.ListOfVehicles.FindIndex(x => x.Id == GetInitialVehicleId);

        /// <summary>
        /// Empty string when there is no selection or name.
        /// </summary>
        public string DisplayName => SelectedLocationModel?.DisplayName ?? "";

        public bool ShowPageDetails => HasCreditCard && HasVehicle;
    }
}
