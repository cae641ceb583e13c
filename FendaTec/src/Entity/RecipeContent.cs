/*
 * One content entry holding an id, a name and a price, all strings.
 */
namespace FendaTec.Entity
{
    public class RecipeContent
    {
      public string contentid { get; set; }

        public string contentname { get; set; }
        public string contentprice { get; set; }

    }
}
