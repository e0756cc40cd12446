/*
 * A bindable record of one item an adventure can reward, with its quantity, unlock level and
 * current and base chance. Its auto-properties raise no change notifications.
 */
namespace BrineTor.Models
{
	using Cirrious.MvvmCross.ViewModels;

	public class AdventureRewardChanceObject : MvxNotifyPropertyChanged
	{
		public int UserAdventureId { get; set; }
		public int StructureId { get; set; }
		public int TotalItemCount { get; set; }
		public UserItemObject UserItemObject { get; set; }
		public string RandomType { get; set; }
		public int ItemQuantity { get; set; }
		public int UnlockLevel { get; set; }
		public float ItemChance { get; set; }
		public float BaseItemChance { get; set; }
	}
}
