/*
 * Row type for the SQLite "Serial" table, storing a device serial with its creation time.
 */
using SQLite;
using System;


namespace Analitico.Models
{
    [Table("Serial")]
    class Serial
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string DeviceSerial { get; set; } = string.Empty;

        public DateTime Created { get; set; }
    }
}
