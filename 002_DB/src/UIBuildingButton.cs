/// <summary>
/// A button of the building dialogs (train, instant train); it takes touches as any UIButton and is
/// turned off with isEnabled while its action cannot run.
/// </summary>
public class UIBuildingButton : UIButton
{
}
