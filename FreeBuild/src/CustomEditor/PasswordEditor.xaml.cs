/*
 * Property-grid editor that shows a string property in a PasswordBox instead of plain text.
 * ResolveEditor copies the item's value into the box and keeps the item, and OnPasswordChanged
 * writes edits back to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace FreeBuild.CustomEditor
{
    public partial class PasswordEditor : UserControl, ITypeEditor
    {
        PropertyItem _propertyItem;

        public PasswordEditor()
        {
            InitializeComponent();
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            this._propertyItem = propertyItem;
            // The item must be a CustomPropertyItem holding a string; for another item type the
            // as-cast yields null and this line throws.
            this.passwordBox.Password = (string)( propertyItem as CustomPropertyItem ).Value;
            return this;
        }

        private void OnPasswordChanged( object sender, RoutedEventArgs e )
        {
            // ResolveEditor must have run first, since the stored item is dereferenced here. The
            // comparison skips writing a value the item already holds, such as the one
            // ResolveEditor just loaded.
            if ( !this.passwordBox.Password.Equals( (string)( _propertyItem as CustomPropertyItem ).Value ) )
                (_propertyItem as CustomPropertyItem).Value = this.passwordBox.Password;
        }
    }
}
