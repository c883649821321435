using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// One menu entry; entries with a parent_id are shown under that parent.
    /// </summary>
    [Table("Menu_Item")]
    public class MenuItem
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int id { get; set; }
        public string menu_name { get; set; }
        public string link_url { get; set; }
        public int rank { get; set; }
        public int? parent_id { get; set; }
    }
}
