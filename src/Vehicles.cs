/// <summary>
/// One row per vehicle; Deleted and Synchronized keep a deleted or changed vehicle until the server
/// has it.
/// </summary>
public class Vehicles{

	public Vehicles () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.AutoIncrement]
	[SQLite4Unity3d.PrimaryKey]
	public int IDVehicle { get; set; }
	public int IDVehicleImage { get; set; }
	public string Name { get; set; }
	public int IDColor { get; set; }
	public long PurchaseDate { get; set; }
	public int Synchronized { get; set; }
	public int Deleted { get; set; }

	public override string ToString()
	{
		return string.Format("[Vehicles: IDVehicle={0}, IDVehicleImage={1}, Name={2}, IDColor={3}, PurchaseDate={4}, Synchronized={5}, Deleted={6}]", IDVehicle, IDVehicleImage, Name, IDColor, PurchaseDate, Synchronized, Deleted);
	}
}
