/*
 * Pairs a user's UserEntity with its shop configuration.
 */
using FendaTec.Models;

namespace FendaTec.ModelsOld
{
   public class UserVM
    {
        public UserEntity user_info { get; set; }
        public ShopConfigEntity config { get; set; }
    }
}
