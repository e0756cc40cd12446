/// <summary>
/// A view model shown modally, above the HUD: closing the panels below does not deselect the HUD's item.
/// </summary>
public interface IModalViewModel
{
}
