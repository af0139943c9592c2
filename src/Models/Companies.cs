/*
 * Row type for the SQLite "Companies" table, mapped by sqlite-net attributes. Every text column
 * starts as an empty string, so a new instance never holds null text.
 */
using SQLite;


namespace Analitico.Models
{
    [Table("Companies")]
    class Companies
    {
        /// <summary>
        /// Not auto-incremented, so each caller must supply a unique Id before inserting.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string Company { get; set; } = string.Empty;

        public string Identification { get; set; } = string.Empty;

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Mail { get; set; } = string.Empty;

        public string Address { get; set; } = string.Empty;

        public string Phone { get; set; } = string.Empty;

        public string Whatsapp { get; set; } = string.Empty;

        public string Website { get; set; } = string.Empty;

        /// <summary>
        /// sqlite-net needs a public parameterless constructor to build rows when it reads them.
        /// </summary>
        public Companies()
        {

        }      
    }
}
