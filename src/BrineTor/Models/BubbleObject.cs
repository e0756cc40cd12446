/*
 * Data for a speech bubble: its text, the speaking character's id, and the face and body animation
 * ids.
 */
namespace BrineTor.Models
{
	using Cirrious.MvvmCross.ViewModels;

	public class BubbleObject : MvxNotifyPropertyChanged
	{
		public string BubbleText { get; set; }
		public int CharacterId { get; set; }
		public int FaceAnimationId { get; set; }
		public int BodyAnimationId { get; set; }
	}
}
