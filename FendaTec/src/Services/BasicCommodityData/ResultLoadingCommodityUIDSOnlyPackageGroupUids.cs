/*
 * Carries one commodity uid sync payload behind IResultLoadingCommodityUIDS. Full SPU, SKU and
 * recipe uid sets are held as comma-joined strings, incremental sets as string lists, and per-item
 * uid data as dictionary lists. Integer operate and full-load flags, request timestamps, and a
 * file URL with its file type complete the payload. The class only holds values, with no defaults
 * or checks.
 */
using System.Collections.Generic;
using SqlSugar;
using FendaTec.Config;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;
using Newtonsoft.Json;

namespace FendaTec.Services.BasicCommodityData
{
    public class ResultLoadingCommodityUIDSOnlyPackageGroupUids : IResultLoadingCommodityUIDS
    {
        public int operatetype { get; set; }
        public string fileurl { get; set; }
        public string allSpuuids { get; set; }
        public string allSkuuids { get; set; }
        public List<string> inCreaseSpuuids { get; set; }

        public List<string> inCreaseSkuuids { get; set; }
        public string requesttime { get; set; }
        public int isall { get; set; }

        public List<Dictionary<string, string>> spuuidsArray { get; set; }
        public List<Dictionary<string, string>> skuuidsArray { get; set; }
        public string allReciperelationuid { get; set; }
        public string allReciperelationuidTotal { get; set; }
        public string allRecipeuids { get; set; }
        public string allRecipecontentuids { get; set; }
        public string lastrequesttime { get; set; }
        public string filetype { get; set; }
    }
}
