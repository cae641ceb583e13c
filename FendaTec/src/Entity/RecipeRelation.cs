/*
 * Associates an spucode with recipeid, uid and shopcode, all held as strings.
 */
namespace FendaTec.Entity
{
    public class RecipeRelation
    {
        public string spucode { get; set; }
        public string uid { get; set; }
        public string recipeid { get; set; }
         public string shopcode { get; set; }
    }
}
