/// <summary>
/// An object of the world shown as a cell of a world list (structures, characters, tile groups).
/// </summary>
public abstract class BaseCollectionViewCell<T> : BaseElementView<T> where T : class
{
}
