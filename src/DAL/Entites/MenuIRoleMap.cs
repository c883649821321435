using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace FenreVel.DAL.Entites
{
    /// <summary>
    /// Gives a role (RoleEnum number) access to a menu item.
    /// </summary>
    [Table("Menu_Role_Map")]
    public class MenuIRoleMap
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int id { get; set; }
        public int menu_item_id { get; set; }
        public int role_id { get; set; }
    }
}
