/*
 * Visual tree searches: one collects descendants of a given type, the other finds the nearest
 * ancestor of a type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FreeBuildViewer.Helper
{
    public class WPFHelper
    {
        /// <summary>
        /// Searches depth-first in child order. It stops descending at a match, so an element of
        /// type T inside another T is not returned.
        /// </summary>
        public static List<T> FindChildrenWidgets<T>( DependencyObject _widget ) where T : DependencyObject
        {
            List<T> foundWidgets = new List<T>();
            int children = VisualTreeHelper.GetChildrenCount( _widget );

            for ( int i = 0; i < children; ++i )
            {
                DependencyObject child = VisualTreeHelper.GetChild( _widget, i );

                if ( child is T )
                {
                    foundWidgets.Add( child as T );
                }
                else
                {
                    foundWidgets.AddRange( FindChildrenWidgets<T>( child ) );
                }
            }

            return foundWidgets;
        }

        /// <summary>
        /// Starts at the parent and never tests _start itself; it returns null at the root. The
        /// cast goes through object because T is only constrained to class.
        /// </summary>
        public static T FindAncestor<T>( DependencyObject _start ) where T : class
        {
            DependencyObject parent = VisualTreeHelper.GetParent( _start );
            if ( parent == null )
            {
                return null;
            }

            return ( parent is T ) ? ( T )( object )parent : FindAncestor<T>( parent );
        }
    }
}
