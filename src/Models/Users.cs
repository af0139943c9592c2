/*
 * Row type for the SQLite "Users" table, holding credentials, type, device link and timestamps.
 */
using System;
using SQLite;


namespace Analitico.Models
{
    [Table("Users")]
    class Users
    {
        [PrimaryKey]
        public int Id { get; set; }

        public UsersTypes Type { get; set; }

        public string User { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// Serial, Device, Linked and Checked stay null until a device is linked or checked.
        /// </summary>
        public string? Serial { get; set; }

        public string? Device { get; set; }

        public DateTime Created { get; set; }

        public DateTime Updated { get; set; }

        public DateTime? Linked { get; set; }

        public DateTime? Checked { get; set; }
    }
}
