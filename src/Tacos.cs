/// <summary>
/// Auto-incremented SQLite4Unity3d row holding integer vehicle and image IDs, a name, time and km
/// thresholds with an integer time-unit type, and the last threshold time (a long) and last
/// threshold km; ToString prints all nine columns.
/// </summary>
public class Tacos{

	public Tacos () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.AutoIncrement]
	[SQLite4Unity3d.PrimaryKey]
	public int IDTaco { get; set; }
	public int IDVehicle { get; set; }
	public int IDTacoImage { get; set; }
	public string Name { get; set; }
	public int ThresholdTime { get; set; }
	public int ThresholdTimeUnitType { get; set; }
	public int ThresholdKm { get; set; }
	public long LastThresholdTime { get; set; }
	public int LastThresholdKm { get; set; }

	public override string ToString()
	{

		return string.Format("[Tacos: IDTaco={0}, IDVehicle={1}, IDTacoImage={2}, Name={3}, ThresholdTime={4}, ThresholdTimeUnitType={5}, ThresholdKm={6}, LastThresholdTime={7}, LastThresholdKm={8}]", 
		IDTaco, IDVehicle, IDTacoImage, Name, ThresholdTime, ThresholdTimeUnitType, ThresholdKm, LastThresholdTime, LastThresholdKm);
	}
}
