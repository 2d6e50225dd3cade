/*
 * WPF window that takes its view model as DataContext and exposes modal ShowDialog through an
 * explicit IDialogView implementation.
 */
using System;
using System.Windows;

namespace MitaLor.SpectrumPC.Infrastructure.MVVM
{
	public class DialogView : Window, IDialogView, IView
	{
		public void AssignViewModel(object viewModel)
		{
			this.DataContext = viewModel;
		}

		 public void ClearViewModel()
		{
			this.DataContext = null;
		}

		Nullable<Boolean> IDialogView.ShowDialog()
		{
			return this.ShowDialog();
		}
	}
}
