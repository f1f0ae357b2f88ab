/*
 * Pairs the full location list with a recent-locations list; both block classes are empty.
 */
using System.Collections.Generic;

namespace BelsaDex.Location
{
	public class LocationListModel
	{
		public List<LocationModel> ListOfLocations { get; set; }
		public List<LocationModel> RecentLocations { get; set; }
	}

	public class LocationBlockModel
	{
	}

	public class LocationBlockListModel
	{
	}
}
