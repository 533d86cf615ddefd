/// <summary>
/// SQLite4Unity3d row pairing an auto-incremented primary key with an image file string; ToString
/// prints both values.
/// </summary>
public class TacoImages{

	public TacoImages() {}

	//Autoincrement PrimaryKey
	[SQLite4Unity3d.AutoIncrement]
	[SQLite4Unity3d.PrimaryKey]
	public int IDTacoImage { get; set; }

	public string ImageFile { get; set; }

	public override string ToString()
	{
		return string.Format("[TacoImages: IDTacoImage={0}, ImageFile={1}]", IDTacoImage, ImageFile);
	}

}
