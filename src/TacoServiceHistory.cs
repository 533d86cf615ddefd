/// <summary>
/// Record of two integer IDs, a km count and a long timestamp, with no key attribute; ToString
/// omits IDVehicle.
/// </summary>
public class TacoServiceHistory{

	public TacoServiceHistory () {}


	public int IDVehicle { get; set; }
	public int IDTaco { get; set; }
	public int Km { get; set; }
	public long Timestamp { get; set; }

	public override string ToString()
	{
		return string.Format("[TacoServiceHistory: Id={0}, UpdateValue={1},  UpdateTimestamp={2}]", IDTaco, Km, Timestamp);
	}
}
