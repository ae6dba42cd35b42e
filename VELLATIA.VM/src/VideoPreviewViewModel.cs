/*
 * View model that keeps an injected camera manager and offers a command that navigates to the
 * recording manager page. Its NavigatedTo hook is empty.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using VELLATIA.BL.Classes;
using VELLATIA.BL.Interfaces;
using static VELLATIA.BL.Static.Resources;
using VELLATIA.BL.Static;

namespace VELLATIA.VM
{
	public class VideoPreviewViewModel : ViewModelBase
	{
		private readonly ICameraManager _cameraManager;

		public VideoPreviewViewModel (ICameraManager cameraManager)
		{
			_cameraManager = cameraManager;
		}

		public void NavigatedTo()
		{
			
		}

		/// <summary>
		/// Each read of this property builds a new RelayCommand, so two reads return two distinct
		/// command objects.
		/// </summary>
		public RelayCommand ViewHistoryCommand
		{
			get
			{
				return new RelayCommand(() => StaticClasses.Navigation.Navigate(PageNames.RecordingManagerPage));
			}
		}

		private bool _recordingAllowed = true;
	}
}
