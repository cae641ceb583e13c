/*
 * A recipe record with its list of Content items; Content is nested, so outside code names it
 * Recipe.Content.
 */
using System.Collections.Generic;

namespace FendaTec.Entity
{
    public class Recipe
    {
       public string shopcode { get; set; }
        public string recipename { get; set; }
        public string reciperule { get; set; }
        public string uid { get; set; }
        public string recipeid { get; set; }

        public List<Content> content { get; set; }
        /// <summary>
        /// Each item repeats shopcode, uid and recipeid, and nothing here keeps them equal to the
        /// parent's values.
        /// </summary>
        public class Content {
            public string shopcode { get; set; }

            public string uid { get; set; }


            public string contentcode { get; set; }

            public string contentprice { get; set; }

            public string contentname { get; set; }


            public string recipeid { get; set; }
        }
    }
}
