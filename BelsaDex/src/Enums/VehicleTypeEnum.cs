/*
 * Vehicle kinds, each with display text from Display.Description. Numbering starts at 1, so
 * default 0 matches none, and ElectricMotorcycle shows as "Electric Motorcycle".
 */
using System.ComponentModel.DataAnnotations;

namespace BelsaDex.Enums
{
	public enum VehicleTypeEnum
	{
		[Display(Description = "Car")]
		Car = 1,
		[Display(Description = "Motorcycle")]
		Motorcycle = 2,
		[Display(Description = "Electric Motorcycle")]
		ElectricMotorcycle = 3,
		[Display(Description = "Heavy Goods Vehicle")]
		HeavyGoodsVehicle = 4
	}
}
