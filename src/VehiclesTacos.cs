/// <summary>
/// Flat record with no key attributes that puts vehicle columns (name, image, colour, purchase
/// date, last update value and timestamp) beside the columns of Tacos in one object; it has no
/// ToString override.
/// </summary>
public class VehiclesTacos{

	public VehiclesTacos(){}

	public int IDVehicle { get; set; }

	public int LastUpdateValue { get; set; }

	public long LastUpdateTimestamp { get; set; }

	public int IDVehicleImage { get; set; }

	public string VehicleName { get; set; }

	public int IDColor { get; set; }

	public long PurchaseDate { get; set; }

	public int IDTaco { get; set; }

	public int IDTacoImage { get; set; }

	public string TacoName	{ get; set; }

	public int ThresholdTime { get; set; }

	public int ThresholdTimeUnitType { get; set; }

	public int ThresholdKm { get; set; }

	public long LastThresholdTime { get; set; }

	public int LastThresholdKm { get; set; }
}
