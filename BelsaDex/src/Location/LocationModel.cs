namespace BelsaDex.Location
{
	/// <summary>
	/// A parking site. Latititude keeps the spelling the app reads.
	/// </summary>
	public class LocationModel
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string LocationCode { get; set; }
		public string AddressLine1 { get; set; }
		public string AddressLine2 { get; set; }
		public string AddressLine3 { get; set; }
		public string ImportantParkingInfo { get; set; }
		public decimal? Latititude { get; set; }
		public decimal? Longitude { get; set; }

		/// <summary>
		/// A stay costing less than this is paid without a CVV.
		/// </summary>
		public decimal CVVThreshold { get; set; }

		/// <summary>
		/// Miles from the position a proximity search was made from; null otherwise.
		/// </summary>
		public double? DistanceInMiles { get; set; }

		public string DisplayName => $"{LocationCode} - {Name}";
		public string TopLabelApp => $"{LocationCode} {Name}";
		public string DistanceString => DistanceInMiles.HasValue ? $"{DistanceInMiles.Value:0.0} mi" : "";
	}
}
