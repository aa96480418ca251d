/*
 * Holds the speech toolbar's bindable settings: progress, a time value, line and width spacing,
 * view position, speed and selected font size. Each one raises change notification when set. The
 * constructor seeds defaults and builds the font size choices, and the speech viewer then
 * overwrites them from a file's saved config.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;

namespace Teleprompter.Models.ViewModels
{
	public class SpeechToolbarViewModel : BindableBase
	{
		public const int MinFontSize = 10;
		public const int MaxFontSize = 200;
		public const int FontSizeTransition = 10;
		/// <summary>
		/// new DateTime() is DateTime.MinValue, used as the starting RightTime.
		/// </summary>
		private static readonly DateTime FixedTime = new DateTime();
		#region properity 
		private double completedProgress;
		public double CompletedProgress
		{
			get { return completedProgress; }
			set
			{
				completedProgress = value;
				RaisePropertyChanged();
			}
		}
		private DateTime rightTime;
		public DateTime RightTime
		{
			get { return rightTime; }
			set
			{
				rightTime = value;
				RaisePropertyChanged();
			}
		}
		private double lineSpacing;
		public double LineSpacing
		{
			get { return lineSpacing; }
			set
			{
				lineSpacing = value;
				RaisePropertyChanged();
			}
		}
		private int viewPosition;
		public int ViewPosition
		{
			get { return viewPosition; }
			set
			{
				viewPosition = value;
				RaisePropertyChanged();
			}
		}
		private double documentWidhtSpacing;
		public double DocumentWidhtSpacing
		{
			get { return documentWidhtSpacing; }
			set
			{
				documentWidhtSpacing = value;
				RaisePropertyChanged();
			}
		}
		private double speechSpeed;
		public double SpeechSpeed
		{
			get { return speechSpeed; }
			set
			{
				speechSpeed = value;
				RaisePropertyChanged();
			}
		}
		private FontSize selectedFontSize;
		public FontSize SelectedFontSize
		{
			get { return selectedFontSize; }
			set
			{
				selectedFontSize = value;
				RaisePropertyChanged();
			}
		}
		public ObservableCollection<FontSize> FontSizes { get; set; }
		#endregion
		public SpeechToolbarViewModel()
		{
			DocumentWidhtSpacing = 0.0;
			LineSpacing = 0.0;
			ViewPosition = 50;
			SpeechSpeed = 0.01;
			CompletedProgress = 1.0;
			RightTime = FixedTime;
			InitFontSizeCommboBox();


		}

		private void InitFontSizeCommboBox()
		{
			FontSizes = new ObservableCollection<FontSize>();
			// Steps from 10 to 200 by 10, giving 20 entries. Index i holds size (i + 1) * 10,
			// which the speech viewer's size-to-index mapping depends on; changing these constants
			// changes that mapping.
			for (int i = MinFontSize; i <= MaxFontSize; i += FontSizeTransition)
			{
				FontSizes.Add(new FontSize(i, i.ToString()));
			}
			// Starts at the smallest size, 10.
			SelectedFontSize = FontSizes[0];
		}
	}


}
