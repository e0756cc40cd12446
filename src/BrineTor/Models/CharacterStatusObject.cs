/*
 * A bindable status record for a character: catalog fields plus LevelLocked and Purchased. Those
 * two raise property-changed only when their value actually changes, so setting the same value
 * again sends no event.
 */
namespace BrineTor.Models
{
	using System.Linq;
	using Cirrious.MvvmCross.ViewModels;

	public class CharacterStatusObject : MvxNotifyPropertyChanged
	{
		public int CharacterId { get; set; }
		public string CharacterName { get; set; }
		public string Description { get; set; }
		public string CharacterType { get; set; }
		public int UnlockLevel { get; set; }
		public int UnlockStructureId { get; set; }
		public int RequireCoin { get; set; }
		public int RequireGem { get; set; }

		private bool _LevelLocked;
		public bool LevelLocked
		{
			get { return _LevelLocked; }
			set
			{
				if (_LevelLocked == value)
					return;
				_LevelLocked = value;
				RaisePropertyChanged(() => LevelLocked);
			}
		}

		private bool _Purchased;
		public bool Purchased
		{
			get { return _Purchased; }
			set
			{
				if (_Purchased == value)
					return;
				_Purchased = value;
				RaisePropertyChanged(() => Purchased);
			}
		}

		public string IconPath { get; set; }
		public string IconName
		{
			// Takes the last path segment and cuts it at its first dot: "icons/pets/cat.small.png"
			// gives "cat".
			get { return IconPath.Split('/').Last().Split('.').First(); }
		}
	}
}
