/*
 * Reuses the base item element view model unchanged for order board requirements.
 */
using BrineTor.ViewModels;

public class OrderBoardItemRequirementViewModel : BaseItemElementViewModel
{
}
