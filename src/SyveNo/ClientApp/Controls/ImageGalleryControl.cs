/*
 * Shows the items of ItemsSource as a wrapping grid of ImageSelectionControl views and keeps at
 * most one of them selected. Setting ItemsSource throws away every child view and builds one new
 * view per item, each bound to that item's ImageSource and, two-way, to its IsSelected. When a
 * view reports a selection change, every item is cleared first and then the sender gets the new
 * state. The result is published through SelectedImageItem.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SyveNo.ClientApp.Controls
{
    public class ImageGalleryControl : ContentView
    {
        public ImageGalleryControl()
        {
            this.CreateContent();
        }

        private void CreateContent()
        {
            ItemsContainer = new WrapLayout() { Spacing = 20 };
            this.Content = this.ItemsContainer;
        }


        public WrapLayout ItemsContainer { get; private set; }

        private void CreateAndBindItems()
        {
            // Old views go first, so a null source leaves the gallery empty.
            ItemsContainer.Children.Clear();
            if (this.ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = this.GetViewFormItemTemplate();
                if (view == null)
                    return;
                view.BindingContext = item;
                this.ItemsContainer.Children.Add(view);
            }
        }

        private View GetViewFormItemTemplate()
        {
            var view = new ImageSelectionControl();
            // The binding has no Source, so it reads these paths from the BindingContext that
            // CreateAndBindItems later sets to the item.
            view.SetBinding(ImageSelectionControl.ImageProperty, new Binding() { Path = "ImageSource" });
            view.SetBinding(ImageSelectionControl.IsSelecetdProperty, new Binding() { Path = "IsSelected", Mode = BindingMode.TwoWay });
            view.ImageSelectionChanged += OnImageItemSelectionChanged;
            return view;
        }

        private void OnImageItemSelectionChanged(object sender, bool e)
        {

            // Only a source typed as IEnumerable<ImageSelectionItem> takes part in selection; for
            // any other collection this handler does nothing and SelectedImageItem stays as it
            // was.
            var items = this.ItemsSource as IEnumerable<ImageSelectionItem>;
            if (items != null)
            {
                // Clearing every item first, through the two-way binding, deselects the other
                // views, so one image stays selected.
                foreach (var item in items)
                {
                    item.IsSelected = false;
                }
                var imageCTRL = sender as ImageSelectionControl;
                imageCTRL.IsSelecetd = e;
                // A deselect (e false) sets the selection to null.
                this.SelectedImageItem = e ? imageCTRL.BindingContext as ImageSelectionItem : null;
            }
        }

        #region Binding Properties
        /// <summary>
        /// This runs only when a different collection object is assigned; adding to or removing
        /// from the same collection does not rebuild the views.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<ImageGalleryControl, System.Collections.IEnumerable>(w => w.ItemsSource, default(System.Collections.IEnumerable), BindingMode.OneWay, null, (bindable, oldvalue, newvalue) =>
        {
            ((ImageGalleryControl)bindable).CreateAndBindItems();
        });

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }


        public static readonly BindableProperty SelectedImageItemProperty = BindableProperty.Create<ImageGalleryControl, ImageSelectionItem>(w => w.SelectedImageItem, default(ImageSelectionItem), BindingMode.OneWay, null, (bindable, oldvalue, newvalue) =>
        {
        });

        public ImageSelectionItem SelectedImageItem
        {
            get { return (ImageSelectionItem)GetValue(SelectedImageItemProperty); }
            set { SetValue(SelectedImageItemProperty, value); }
        }
      
        #endregion
    }
}
