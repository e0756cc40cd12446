/*
 * Item element view model that adds only a public parameterless constructor to
 * BaseItemElementViewModel.
 */
namespace BrineTor.ViewModels
{
	public class ItemElementViewModel : BaseItemElementViewModel
	{
		public ItemElementViewModel()
		{ }
	}
}
