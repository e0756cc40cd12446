/// <summary>
/// Handler signature that takes the view model of the item element concerned.
/// </summary>
public delegate void OnDragEndDelegate(BrineTor.ViewModels.BaseItemElementViewModel vm);
