/*
 * Keeps an Entry's text to digits only. While attached, it handles TextChanged and rewrites any
 * new text without its non-digit characters; detaching removes the handler.
 */
using System.Linq;
using Xamarin.Forms;


namespace DradeRix.ClientApp.Views.Behaviours
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (!string.IsNullOrWhiteSpace(args.NewTextValue))
            {
                // For example, "12a3" is replaced by "123"; that assignment raises TextChanged
                // again, and the new text is then all digits. Blank or whitespace-only text is
                // left untouched.
                var isValid = args.NewTextValue.ToCharArray().All(x => char.IsDigit(x));
                ((Entry)sender).Text = isValid ? args.NewTextValue : new string(args.NewTextValue.Where(char.IsDigit).ToArray());
            }
        }
    }
}
