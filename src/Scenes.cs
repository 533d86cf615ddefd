/// <summary>
/// Maps screen names to scene build indices for SceneManager.LoadScene and Application.LoadLevel,
/// so each value must match the build settings order.
/// </summary>
public class Scenes
{
	public const int splash = 0;
	public const int dashboard = 1;
    public const int tacoOptions = 2;
    public const int tacoAlta = 3;
    public const int autoAlta = 4; 
	public const int tutorialIntro = 5;
	public const int tutorialAltaVehiculo = 6;
    public const int connect = 7;
}
