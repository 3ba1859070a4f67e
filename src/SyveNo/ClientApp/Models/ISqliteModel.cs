/*
 * Requires models stored through SQLite to expose a readable and writable integer Id.
 */
namespace SyveNo.ClientApp.Models
{
    using SQLite;
    public interface ISqliteModel
    {
        int Id { get; set; }
    }
}
