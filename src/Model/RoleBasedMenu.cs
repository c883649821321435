/*
 * A menu node that nests its children through child_menu; parent_id points upward and is null for
 * a node without a parent.
 */
using System.Collections.Generic;

namespace FenreVel.Model
{
    public class RoleBasedMenu
    {
        public int id { get; set; }
        public string menu_name { get; set; }
        public string link_url { get; set; }
        public int rank { get; set; }
        public int? parent_id { get; set; }
        public List<RoleBasedMenu> child_menu { get; set; }
    }
}
