/*
 * Shows one image whose opacity marks selection: full when IsSelecetd is true and half when it is
 * false. A tap does not change IsSelecetd. It only raises ImageSelectionChanged with the opposite
 * value, so a handler or a two-way binding must set IsSelecetd before the look changes.
 */
using System;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Controls
{
    /// <summary>
    /// An image that can be selected; a tap raises ImageSelectionChanged with the new selection.
    /// </summary>
    public class ImageSelectionControl : ContentView
    {
        /// <summary>
        /// Each new value is handed to the inner image, which does the drawing.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(ImageSelectionControl), null,
            propertyChanged: (bindable, oldvalue, newvalue) => ((ImageSelectionControl)bindable).__image.Source = (ImageSource)newvalue);

        public static readonly BindableProperty IsSelecetdProperty = BindableProperty.Create(nameof(IsSelecetd), typeof(bool), typeof(ImageSelectionControl), false, BindingMode.TwoWay,
            propertyChanged: (bindable, oldvalue, newvalue) => ((ImageSelectionControl)bindable).Opacity = (bool)newvalue ? 1 : 0.5);

        private readonly Image __image = new Image();

        public event EventHandler<bool> ImageSelectionChanged;

        public ImageSelectionControl()
        {
            Content = __image;
            // The default value false never triggers the propertyChanged callback, so the
            // unselected opacity has to be set here by hand.
            Opacity = 0.5;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ImageSelectionChanged?.Invoke(this, !IsSelecetd)) });
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public bool IsSelecetd
        {
            get { return (bool)GetValue(IsSelecetdProperty); }
            set { SetValue(IsSelecetdProperty, value); }
        }
    }
}
