/*
 * Three Xamarin.Forms controls, a label and two buttons, switch their FontFamily to the
 * FontAwesome typeface in their constructors. FaButton also sets black text. Each class keeps the
 * font name in its own constant.
 */
using Xamarin.Forms;

namespace SyveNo.ClientApp.Controls
{
    public class FaLabel : Label
    {
        public const string Typeface = "FontAwesome";

        public FaLabel()
        {
            this.FontFamily = Typeface;
        }
    }

    public class FaButton : Button
    {
        public const string Typeface = "FontAwesome";
        public FaButton()
        {
            this.TextColor = Color.Black;
            this.FontFamily = Typeface;
        }
    }

    public class FaImageButton : Button
    {
        public const string Typeface = "FontAwesome";
        public FaImageButton()
        {
            this.FontFamily = Typeface;
        }
    }
}
