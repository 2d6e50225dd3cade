/*
 * Lets a view be given a view model and later drop it.
 */
using System;

namespace MitaLor.SpectrumPC.Infrastructure.MVVM
{
	public interface IView
	{
		void AssignViewModel(Object viewModel);
		void ClearViewModel();
	}
}
