/*
 * Holds one named parameter with its declared type. Only Value is a dependency property, so
 * bindings see its changes. ParamType and Name are plain properties that give no change notice.
 */
using System;
using System.Windows;

namespace FreeBuildViewer.DataContext
{
    public class NodeParameter : DependencyObject
    {
        #region Dependency Structure

        private static readonly DependencyProperty m_Value = DependencyProperty.Register("Value", typeof (object),
            typeof (NodeParameter));

        #endregion

        #region Attributes

        public Type ParamType { get; set; }

        public string Name { get; set; }

        public object Value
        {
            get { return GetValue(m_Value); }
            set { SetValue(m_Value, value); }
        }

        #endregion

        /// <summary>
        /// ParamType is not checked against the runtime type of _value. The template selector goes
        /// by ParamType alone.
        /// </summary>
        public NodeParameter(Type _type, string _name, object _value)
        {
            ParamType = _type;
            Name = _name;
            Value = _value;
        }
    }
}
