using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace CYVELIA.SVCARCommon
{
    /// <summary>
    /// SVUpDownUserControlAttribute can be used to define the range of any UpDown UserControl
    /// which is used by the property grid. SVUpDownUserControlAttribute is a property 
    /// attribute which contains the minimum value, maximum value and increment/decrement
    /// values.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public class SVUpDownUserControlAttribute : Attribute
    {
        /// <summary>
        /// Kept as strings so they can be attribute arguments. Readers parse them with a "."
        /// decimal separator.
        /// </summary>
        private readonly string _minVal;
        private readonly string _maxVal;
        private readonly string _increment;

        public SVUpDownUserControlAttribute(string minVal, string maxVal, string increment)
        {
            _minVal = minVal;
            _maxVal = maxVal;
            _increment = increment;
        }

        public string MinValue
        {
            get { return _minVal; }
        }

        public string MaxValue
        {
            get { return _maxVal; }
        }

        public string Increment
        {
            get { return _increment; }
        }
    }

    /// <summary>
    /// TypeConverter that helps to convert value as per the culture.
    /// </summary>
    public class SVUpDownConverter : TypeConverter
    {
        /// <summary>
        /// Together with GetStandardValuesExclusive, this only reports support. No
        /// GetStandardValues override is shown, so no value list is supplied.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
                                        object value, Type destinationType)
        {
            // Throws if the value does not implement IConvertible or the conversion fails.
            return Convert.ChangeType(value, destinationType, culture);
        }

    }

    /// <summary>
    /// UITypeEditor that calls UpDownControl to show its values based on the values specified in
    /// SVUpDownUserControlAttribute. 
    /// </summary>
    public class SVUpDownEditor : UITypeEditor
    {
        public delegate void OnValueChangedEventHandler(object sender, OnValueChangedEventArgs e);
        /// <summary>
        /// Static event, so a handler receives changes from every editor instance. Unsubscribe to
        /// avoid keeping subscribers alive.
        /// </summary>
        public static event OnValueChangedEventHandler OnValueChanged;      // declare event object

        public SVUpDownEditor()
        {
            
        }

        // this method is invoked by the property grid when the edit triabble value is true.
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        // this method is used to call the user control.
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService wfes = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            AttributeCollection attributes = context.PropertyDescriptor.Attributes;
            SVUpDownUserControlAttribute range = (SVUpDownUserControlAttribute)attributes[typeof(SVUpDownUserControlAttribute)];

            // Fixed en-US culture, so attribute strings such as "0.5" parse the same way under any
            // system locale.
            CultureInfo cul = new CultureInfo("en-US", false);      // create a cultureinfo instance (read as to always use US format)

            // Without the editor service or the range attribute, the value comes back unchanged
            // and no event is raised.
            if (wfes != null && range != null)
            {
                SVUpDownUserControl selectValue = new SVUpDownUserControl(
                                                        Convert.ToDecimal(value, cul),
                                                        Convert.ToDecimal(range.MinValue, cul),
                                                        Convert.ToDecimal(range.MaxValue, cul),
                                                        Convert.ToDecimal(range.Increment, cul))
                { _wfes = wfes };

                // Blocks until the drop-down closes.
                wfes.DropDownControl(selectValue);
              
                // The result is converted back to the property's runtime type, so an int property
                // gets an int rather than the control's decimal. If the incoming value is null,
                // the original null is returned and the picked value is lost.
                if (context.PropertyDescriptor.Converter != null && value != null)
                {
                    value = context.PropertyDescriptor.Converter.ConvertTo(context, cul, selectValue.Value, value.GetType());
                }

                // Raised after every drop-down, even if the value did not change.
                if (OnValueChanged != null)     // is there a subscribed event? then fire it
                {
                    OnValueChanged(this, new OnValueChangedEventArgs());
                }
            }
            
            return value;
        }

        public class OnValueChangedEventArgs : EventArgs
        {
            public OnValueChangedEventArgs() { }
        }
    }
}
