/*
 * Declares one method that supplies a SQLite-net SQLiteConnection.
 */
namespace SyveNo.ClientApp
{
  using SQLite;
  public interface ISqlite
    {
        SQLiteConnection GetConnection();
    }
}
