/*
 * Extends the FontAwesome button with a bindable STbIrButtonType value, so XAML or bindings can
 * tag each button with a type. The property binds two-way by default, and its change callback does
 * nothing.
 */
using Torbelix.Automation.Pcl.Common.IR.STB;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Controls
{
    public class STbIrButton : FaButton
    {
        public static readonly BindableProperty ButtonTypeProperty =
BindableProperty.Create<STbIrButton, STbIrButtonType>(
    w => w.ButtonType, default(STbIrButtonType), BindingMode.TwoWay,
    propertyChanged: (bindable, oldvalue, newvalue) =>
    {
        
    }
);

        public STbIrButtonType ButtonType {
            get { return (STbIrButtonType)GetValue(ButtonTypeProperty); }
            set { SetValue(ButtonTypeProperty, value); }
        }
    }
}
