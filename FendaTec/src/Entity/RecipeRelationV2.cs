/*
 * Associates an spucode with a contentids string and a shopcode.
 */
namespace FendaTec.Entity
{
   public class RecipeRelationV2
    {
        public string spucode { get; set; }
        public string contentids { get; set; }
         public string shopcode { get; set; }
    }
}
