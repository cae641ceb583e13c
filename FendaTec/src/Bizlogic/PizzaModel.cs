/*
 * Data shapes for recipes: RecipeRelation links a spucode to a recipeid within a shop, and Recipe
 * holds its Content entries, each repeating recipeid and shopcode. Every field is a string.
 */
using System.Collections.Generic;

namespace FendaTec.Bizlogic
{
    public class RecipeRelation
    {
        public string spucode { get; set; }
        public string uid { get; set; }
        public string recipeid { get; set; }
        public string shopcode { get; set; }
    }

    public class Recipe
    {
        public string shopcode { get; set; }
        public string recipename { get; set; }
        public string reciperule { get; set; }
        public string uid { get; set; }
        public string recipeid { get; set; }
        public List<Content> content { get; set; }
        public class Content
        {
            public string shopcode { get; set; }
            public string uid { get; set; }
            public string contentcode { get; set; }
            /// <summary>
            /// The price is text, so it must be parsed before any arithmetic.
            /// </summary>
            public string contentprice { get; set; }
            public string contentname { get; set; }
            public string recipeid { get; set; }
        }
    }
}
