using System;
using System.IO;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(SyveNo.ClientApp.Droid.SqliteService))]
namespace SyveNo.ClientApp.Droid
{
    /// <summary>
    /// The app database, a file in the app's personal folder.
    /// </summary>
    public class SqliteService : ISqlite
    {
        public SQLiteConnection GetConnection()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SyveNo.db3");
            return new SQLiteConnection(path);
        }
    }
}
