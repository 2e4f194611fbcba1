/*
 * Backs a secondary page whose only action is going back to the previous page through the injected
 * navigation service.
 */
using GalaSoft.MvvmLight.Ioc;
using Torlavex.UI.Mvvm;
using PictureViewer.Interfaces;
using System.Windows.Input;

namespace PictureViewer.ViewModels
{
	public class MoreViewModel:UIVm
	{
		public ICommand ReturnCommand { get; set; }
		private INavigateService _navigateService;
		/// <summary>
		/// The navigation service must be supplied by whoever constructs this view model.
		/// </summary>
		public MoreViewModel(INavigateService navigateService)
		{
			_navigateService = navigateService;
			ReturnCommand = new UICommand(ReturnCommandHandler);
		}
		private void ReturnCommandHandler()
		{
			_navigateService.GoBack();
		}
	}
}
