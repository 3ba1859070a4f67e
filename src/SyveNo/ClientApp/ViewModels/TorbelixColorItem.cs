/*
 * Wraps a Xamarin.Forms Color with a name, exposes its channels as 0–255 integers and compares
 * items by colour alone.
 */
using Xamarin.Forms;

namespace SyveNo.ClientApp.ViewModels
{
    public class TorbelixColorItem : BaseDataObject
    {
        /// <summary>
        /// Color channels are doubles from 0 to 1. Multiplying by 255 and casting truncates, so 0.5
        /// gives 127, not 128.
        /// </summary>
        public int A => (int)(Colour.A * 255);
        public int R => (int)(Colour.R * 255);
        public int G => (int)(Colour.G * 255);
        public int B => (int)(Colour.B * 255);
        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value);
            }
        }
        private Color color = Color.Transparent;
        public Color Colour
        {
            get { return color; }
            set
            {
                SetProperty(ref color, value);
                // A, R, G and B have no setters, so their change events are raised here after the
                // colour is stored.
                OnPropertyChanged("A");
                OnPropertyChanged("R");
                OnPropertyChanged("G");
                OnPropertyChanged("B");
            }
        }
        public override bool Equals(object obj)
        {
            var rgbItem = obj as TorbelixColorItem;
            if (rgbItem == null)
                return false;

            // Channels are compared as exact doubles and Name is ignored, so two differently named
            // items with the same colour are equal.
            return rgbItem.Colour.A == this.Colour.A &&
                rgbItem.Colour.R == this.Colour.R &&
                rgbItem.Colour.G == this.Colour.G &&
                rgbItem.Colour.B == this.Colour.B;
        }

        /// <summary>
        /// The hash comes from the colour channels, as equality does.
        /// </summary>
        public override int GetHashCode()
        {
            return (A, R, G, B).GetHashCode();
        }
    }
}
