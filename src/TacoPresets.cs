/// <summary>
/// SQLite4Unity3d row for a named preset with an auto-incremented key, time and km threshold values
/// and an integer time-unit type, plus integer IDs named after the keys of TacoImages and
/// VehiclePresets. ToString prints every column except IDVehiclePreset.
/// </summary>
public class TacoPresets{

	public TacoPresets () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.AutoIncrement]
	[SQLite4Unity3d.PrimaryKey]
	public int IDTacoPreset { get; set; }

	public int IDTacoImage { get; set; }

	public int IDVehiclePreset { get; set; }

	public string Name { get; set; }

	public int PresetThresholdTime { get; set; }

	public int PresetThresholdTimeUnitType { get; set; }

	public int PresetThresholdKm { get; set; }

	public override string ToString()
	{
		return string.Format("[TacoPresets: IDTacoPreset={0}, IDTacoImage={1}, Name={2}, PresetThresholdTime={3}, PresetThresholdTimeUnitType={4}, PresetThresholdKm={5}]", IDTacoPreset, IDTacoImage, Name, PresetThresholdTime, PresetThresholdTimeUnitType, PresetThresholdKm);
	}

}
