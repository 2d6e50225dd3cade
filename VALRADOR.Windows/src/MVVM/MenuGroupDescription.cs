/*
 * A bindable menu group model that holds a display name and a sort position, and raises
 * PropertyChanged from each setter only when the stored value actually changes. Groups order by
 * SortIndex, so sorting a list of groups arranges them by that number.
 */
namespace VALRADOR.Windows.MVVM
{
    using System;
    using System.Windows;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    #region TopMenu
    public class MenuGroupDescription : INotifyPropertyChanged, IComparable<MenuGroupDescription>, IComparable
    {

        int sortIndex;
        public int SortIndex
        {
            get { return sortIndex; }
            set
            {
                if (sortIndex != value)
                {
                    sortIndex = value;
                    RaisePropertyChanged(() => SortIndex);
                }

            }
        }

        string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    RaisePropertyChanged(() => Name);
                }

            }
        }



        /// <summary>
        /// Defaults every new group to an empty name and index 50, so a group later given SortIndex
        /// 10 sorts ahead of untouched ones.
        /// </summary>
        public MenuGroupDescription()
        {
            Name = string.Empty;
            SortIndex = 50;
        }

        public override string ToString()
        {
            return Name;
        }
        #region IComparable<MenuGroupDescription>
        public int CompareTo(MenuGroupDescription other)
        {
            return this.SortIndex.CompareTo(other.SortIndex);
        }

        /// <summary>
        /// Any other object is ordered by hash codes, which gives no meaningful order.
        /// </summary>
        public int CompareTo(object obj)
        {
            return obj is MenuGroupDescription ?
                this.sortIndex.CompareTo((obj as MenuGroupDescription).SortIndex) : this.GetHashCode().CompareTo(obj.GetHashCode());

        }
        #endregion

        /// <summary>
        /// The empty delegate lets RaisePropertyChanged invoke the event even when nothing has
        /// subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate(object sender, PropertyChangedEventArgs e)
        {

        };

        void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            MemberExpression member = propertyExpression.Body as MemberExpression;
            // For () => Name the body is a member access, giving "Name".
            string propertyName = member != null ? member.Member.Name : propertyExpression.Name;
            this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
    #endregion
}
