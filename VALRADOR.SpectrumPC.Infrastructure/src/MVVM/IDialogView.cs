/*
 * A view that can also be shown modally, returning a nullable result.
 */
using System;

namespace MitaLor.SpectrumPC.Infrastructure.MVVM
{
	public interface IDialogView : IView
	{
		Nullable<bool> ShowDialog();
	}
}
