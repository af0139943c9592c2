/*
 * Row type for the SQLite "Keys" table, holding a key string with its platform and validity time.
 */
using SQLite;
using System;


namespace Analitico.Models
{
    [Table("Keys")]
    class Keys
    {
        /// <summary>
        /// The database assigns Id on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Key { get; set; } = string.Empty;

        public Platforms Platforms { get; set; }

        public DateTime Valid { get; set; }

        public Keys()
        {           
        }
    }
}
