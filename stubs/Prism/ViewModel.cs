// Stand-in for Prism 4: NotificationObject and PropertySupport.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(PropertySupport.ExtractPropertyName(propertyExpression));
        }
    }

    public static class PropertySupport
    {
        /// <summary>The name of the property in <c>() => Property</c>.</summary>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            var member = propertyExpression.Body as MemberExpression;
            // A static property passes and its name is returned; Prism's PropertySupport rejects
            // it.
            if (member == null || !(member.Member is System.Reflection.PropertyInfo))
            {
                throw new ArgumentException("The expression is not a property access.", "propertyExpression");
            }
            return member.Member.Name;
        }
    }
}
