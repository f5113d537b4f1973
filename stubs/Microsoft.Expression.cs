// Stand-in for the Blend SDK assemblies Microsoft.Expression.Interactions and
// Microsoft.Expression.Drawing, which no package registry serves: ChangePropertyAction and a plain
// BlockArrow shape.
using System.ComponentModel;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Interactivity.Core
{
    /// <summary>
    /// Sets the property PropertyName of the target to Value when the trigger fires.
    /// </summary>
    public class ChangePropertyAction : TargetedTriggerAction<object>
    {
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(ChangePropertyAction));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ChangePropertyAction));

        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var target = TargetObject ?? Target;
            var property = target.GetType().GetProperty(PropertyName);
            var value = Value;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFrom(value);
            }
            property.SetValue(target, value);
        }
    }
}

namespace Microsoft.Expression.Shapes
{
    /// <summary>
    /// An arrow pointing right, stretched to the shape's size.
    /// </summary>
    public class BlockArrow : Shape
    {
        static BlockArrow()
        {
            StretchProperty.OverrideMetadata(typeof(BlockArrow), new FrameworkPropertyMetadata(Stretch.Fill));
        }

        protected override Geometry DefiningGeometry
        {
            get { return Geometry.Parse("M 0,0.3 L 0.6,0.3 L 0.6,0 L 1,0.5 L 0.6,1 L 0.6,0.7 L 0,0.7 Z"); }
        }
    }
}
