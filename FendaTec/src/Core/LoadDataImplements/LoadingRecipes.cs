/*
 * Fetches recipes and recipe relations from Api, stores each as a JSON string through its own
 * context, then loads typed lists into the RecipeBiz singleton.
 */
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.Contexts;
using FendaTec.Models;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using log4net;
using FendaTec.Bizlogic;
using FendaTec.Utils;

namespace FendaTec.Core.LoadDataImplements
{
    class LoadingRecipes : ILoadDataFactory
    {
        private Api api = new Api();
        public override void Action(object state)
        {
            var recipes = api.GetRecipes();
            var reciperelations = api.GetReciperelations();

            // Both fetches finish before anything is saved.
            new RecipesContext().Save(JsonConvert.SerializeObject(recipes.recipes));
            new RecipeRelationContext().Save(JsonConvert.SerializeObject(reciperelations.reciperelationlist));
            // The in-memory lists change only after both saves succeed; a failed fetch or save
            // leaves RecipeBiz with its previous data.
            RecipeBiz.Instance.SetRecipes(recipes.recipes.ToObject<List<Recipe>>());
            RecipeBiz.Instance.SetRecipeRelations(reciperelations.reciperelationlist.ToObject<List<RecipeRelation>>());
        }
    }
}
