/// <summary>
/// SQLite4Unity3d lookup row pairing an auto-incremented time-unit type ID with a TimeUnit string;
/// ToString prints both values.
/// </summary>
public class ThresholdTimeUnitTypes{

	public ThresholdTimeUnitTypes () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.AutoIncrement]
	[SQLite4Unity3d.PrimaryKey]
	public int IDTimeUnitType { get; set; }

	public string TimeUnit { get; set; }

	public override string ToString()
	{
		return string.Format("[ThresholdTimeUnitTypes: IDTimeUnitType={0}, TimeUnit={1}]", IDTimeUnitType, TimeUnit);
	}

}
