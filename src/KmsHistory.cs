/// <summary>
/// Every odometer reading of each vehicle.
/// </summary>
public class KmsHistory{

	public KmsHistory () {}

	public int IDVehicle { get; set; }
	public int UpdateValue { get; set; }
	public long UpdateTimestamp { get; set; }

	public override string ToString()
	{
		return string.Format("[KmsHistory: IDVehicle={0}, UpdateValue={1}, UpdateTimestamp={2}]", IDVehicle, UpdateValue, UpdateTimestamp);
	}
}
