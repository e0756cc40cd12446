/// <summary>
/// Handler signature that takes the view model of the item element concerned.
/// </summary>
public delegate void OnDragStartDelegate(BrineTor.ViewModels.BaseItemElementViewModel vm);
