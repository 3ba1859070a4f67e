/*
 * Switches a text view to a bundled icon font only when its text is a single character at or above
 * 0xF000. Empty or longer text keeps its typeface.
 */
using Android.Graphics;
using Xamarin.Forms;
using Android.Widget;

namespace Torbelix.Automation.Client.Droid.Renderer
{
    static class AwesomeUtil
    {
        public static void CheckAndSetTypeFace(TextView view)
        {
            if (view.Text.Length == 0)
                return;

            string text = view.Text;

            if (text.Length > 1 || text[0] < 0xF000)
                return;

            Typeface tf = Typeface.CreateFromAsset(Forms.Context.ApplicationContext.Assets, "fontawesome-webfont.ttf");

            view.Typeface = tf;
        }
    }
}
