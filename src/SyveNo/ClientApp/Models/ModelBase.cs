using System.ComponentModel;
using SQLite;

namespace SyveNo.ClientApp.Models
{
    /// <summary>
    /// Stored row with an auto-increment key, raising change notifications for bound views.
    /// </summary>
    public class ModelBase : ISqliteModel, INotifyPropertyChanged
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
