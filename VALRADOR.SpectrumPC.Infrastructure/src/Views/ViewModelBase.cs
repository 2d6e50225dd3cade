using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
	public class ViewModelBase : Microsoft.Practices.Prism.ViewModel.NotificationObject, IDataErrorInfo, Microsoft.Practices.Prism.IActiveAware, IRemovable
	{
		private bool isActive;

		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				if (value != isActive)
				{
					isActive = value;
					OnIsActiveChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Occurs when the value of IsActive changes.
		/// </summary>
		public event EventHandler IsActiveChanged = delegate {};

		protected virtual void OnIsActiveChanged(EventArgs args)
		{
			IsActiveChanged(this, args);
		}

		private Dictionary<string, string> errors = new Dictionary<string, string>();

		/// <summary>
		/// All of the error messages for the current state of the
		/// object.
		/// </summary>
		public virtual string Error
		{
			get
			{
				// Each entry goes through KeyValuePair.ToString, so every line reads
				// "[propertyName, message]", one line per field.
				return String.Join(Environment.NewLine, errors);
			}
		}

		public bool HasErrors
		{
			get
			{
				return errors.Count > 0;
			}
		}

		/// <summary>
		/// The error messages for a particular property on the object.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				string value;
				// Fields without a message yield null.
				errors.TryGetValue(propertyName, out value);
				return value;
			}
		}

		protected string GetError<T>(System.Linq.Expressions.Expression<Func<T>> prop)
		{
			string propertyName = Microsoft.Practices.Prism.ViewModel.PropertySupport.ExtractPropertyName(prop);
			string error;
			errors.TryGetValue(propertyName, out error);
			return error;
		}

		protected void SetError<T>(System.Linq.Expressions.Expression<Func<T>> prop, string error)
		{
			string propertyName = Microsoft.Practices.Prism.ViewModel.PropertySupport.ExtractPropertyName(prop);

			// Null clears the field's message; an empty string is stored and still counts toward
			// HasErrors.
			if (error == null)
			{
				errors.Remove(propertyName);
			}
			else
			{
				errors[propertyName] = error;
			}

			// Raised on every call, even when the set of messages is unchanged.
			OnHasErrorsChanged();
		}

		/// <summary>
		/// components that hold on to the view-model must recheck all binding
		/// if HasErrors changes
		/// </summary>
		protected virtual void OnHasErrorsChanged()
		{
		}

		/// <summary>
		/// Occurs before removal; a handler may cancel it.
		/// </summary>
		public event CancelEventHandler Removing = delegate {};

		/// <summary>
		/// Occurs after removal has gone ahead.
		/// </summary>
		public event EventHandler Removed = delegate {};

		public virtual bool Removable
		{
			get
			{
				return true;
			}
		}

		public bool Remove()
		{
			// Every Removing handler sees the same args, so any handler can set Cancel, and a
			// later one can clear it again.
			CancelEventArgs args = new CancelEventArgs(false);
			OnRemoving(args);

			if(!args.Cancel)
			{
				// Removed fires only when no handler left Cancel set; the return value reports the
				// same outcome.
				OnRemoved(EventArgs.Empty);
			}

			return !args.Cancel;
        }

		protected virtual void OnRemoving(CancelEventArgs args)
		{
			Removing(this, args);
		}

		protected virtual void OnRemoved(EventArgs eventArgs)
		{
			Removed(this, eventArgs);
		}
    }
}
