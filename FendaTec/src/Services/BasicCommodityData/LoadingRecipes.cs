/*
 * Fetches recipes through EvderiaManager and parses the JSON reply. On success it stores the
 * recipes array through RecipesContext, loads it into the shared GlobalContext recipe logic, and
 * returns the raw reply text.
 */
using System;
using System.Collections.Generic;
using FendaTec.Entity;
using FendaTec.Common;
using FendaTec.Manager;
using Newtonsoft.Json;
using FendaTec.Dao.StableDbContexts;


namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingRecipes
    {
        [FendaTec.Actions.ServiceMethodExecuter]
        public string GetJson()
        {
            EvderiaManager Signin = new EvderiaManager();
            IActionResult Result = Signin.GetRecipes();
            dynamic Response = JsonConvert.DeserializeObject(Result.Result);
            // Only a "success" value whose string form is "1" counts as success; any other value
            // takes the error branch.
            if (Response["success"].ToString().Equals("1"))
            {
                RecipesContext RecipesDb = new RecipesContext();
                // Saving runs before the in-memory update, so if Save throws, the recipes held by
                // GlobalContext stay unchanged.
                RecipesDb.Save(JsonConvert.SerializeObject(Response["data"]["recipes"]));               
                GlobalContext.Instance.RecipeBizlogic.SetRecipes(Response["data"]["recipes"].ToObject<List<Recipe>>());
                return Result.Result;              
            }
            else 
            {
                // The reply's errorMsg becomes the exception text, and nothing is saved or
                // updated.
                throw new Exception(Response["errorMsg"].ToString());
            }
        }
    }
}
