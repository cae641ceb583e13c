/*
 * Holds commodity property data in two shapes: LoadingCommodityPropertyResult has five untyped
 * properties that can take any deserialized value, while GoodsGroupTree keeps a request time and
 * private lists.
 */
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Dao;
using FendaTec.Entity;
using Newtonsoft.Json;
using FendaTec.Manager;
using FendaTec.Models;
using Newtonsoft.Json.Linq;
using FendaTec.Utils;

namespace FendaTec.Services.BasicCommodityData
{
    public class LoadingCommodityPropertyResult
    {
        public object links { get; set; }
        public object specList { get; set; }
        public object units { get; set; }
        public object categoryTree { get; set; }
        public object groups { get; set; }

      

    }
    public class GoodsGroupTree
    {
        public string requesttime;

        private List<object> categorys;

        private List<object> categorytree;
        private List<object> links;
        private List<object> units;
        private List<object> specs;

        /// <summary>
        /// Each group is itself a GoodsGroupTree, so groups nest into a tree of any depth.
        /// </summary>
        private List<GoodsGroupTree> groups;

    }
}
