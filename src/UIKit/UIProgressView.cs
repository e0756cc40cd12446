/*
 * Progress bar view that stores a progress value together with its track and progress images and
 * tints.
 */
using UnityEngine;

namespace UIKit
{
	public class UIProgressView : UIView
	{
		private float _progress;

		public float Progress
		{
			get
			{
				return _progress;
			}

			set
			{
				SetProgress(value, true);
			}
		}

		private UIImage _progressImage;

		public UIImage ProgressImage
		{
			get
			{
				return _progressImage;
			}

			set
			{
				_progressImage = value;
			}
		}

		private Color _progressTintColor;

		public Color ProgressTintColor
		{
			get
			{
				return _progressTintColor;
			}

			set
			{
				_progressTintColor = value;
			}
		}

		private UIImage _trackImage;

		public UIImage TrackImage
		{
			get
			{
				return _trackImage;
			}

			set
			{
				_trackImage = value;
			}
		}

		private Color _trackTintColor;
		
		public Color TrackTintColor
		{
			get
			{
				return _trackTintColor;
			}

			set
			{
				_trackTintColor = value;
			}
		}

		/// <summary>
		/// Stores the value without clamping, so 1.5 or -0.2 is kept as given. The Progress setter
		/// always passes animated as true.
		/// </summary>
		public void SetProgress(float progress, bool animated)
		{
			_progress = progress;
		}
	}
}
