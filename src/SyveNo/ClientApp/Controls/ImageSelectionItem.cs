/*
 * Holds one gallery image's source and its selected state for two-way binding. Only IsSelected
 * raises PropertyChanged, so views follow selection changes but not later ImageSource changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SyveNo.ClientApp.Controls
{
    public class ImageSelectionItem 
        :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        private bool _isSelected;
        public string ImageSource { get; set; }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The event is raised even when the value is unchanged.
                _isSelected = value;
                RaisePropertyChanged();
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
