/// <summary>
/// The last odometer reading of each vehicle.
/// </summary>
public class Kms{

	public Kms () {}

	public int IDVehicle { get; set; }
	public int LastUpdateValue { get; set; }
	public long LastUpdateTimestamp { get; set; }

	public override string ToString()
	{
		return string.Format("[Kms: IDVehicle={0}, LastUpdateValue={1}, LastUpdateTimestamp={2}]", IDVehicle, LastUpdateValue, LastUpdateTimestamp);
	}
}
