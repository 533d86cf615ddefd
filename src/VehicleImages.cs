/// <summary>
/// SQLite4Unity3d row pairing an auto-incremented vehicle image ID with an image file string;
/// ToString prints both, like TacoImages.
/// </summary>
public class VehicleImages{

	public VehicleImages () {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.PrimaryKey]
	[SQLite4Unity3d.AutoIncrement]
	public int IDVehicleImage { get; set; }

	public string ImageFile { get; set; }

	public override string ToString()
	{
		return string.Format("[VehicleImages: IDVehicleImage={0}, ImageFile={1}]", IDVehicleImage, ImageFile);
	}

}
