using System.Collections.Generic;
using System.Linq;
using FendaTec.Entity;
using Newtonsoft.Json;

namespace FendaTec.Algorithm
{
    /// <summary>
    /// 商品分组树:按分组编码找出分组及其所有下级分组
    /// </summary>
    public class GroupTree
    {
        private List<Groups> groups = new List<Groups>();

        public void Init(List<Groups> list)
        {
            groups = list ?? new List<Groups>();
        }

        public string GetGroupJson()
        {
            return JsonConvert.SerializeObject(groups);
        }

        public void SetGroupJson(string json)
        {
            Init(JsonConvert.DeserializeObject<List<Groups>>(json));
        }

        /// <summary>
        /// groupcodes以逗号分隔,返回这些分组及其下级分组的编码
        /// </summary>
        public List<string> SearchGroups(string groupcodes)
        {
            var codes = groupcodes.Split(',');
            var result = new List<string>();
            foreach (var group in All(groups).Where(g => codes.Contains(g.groupcode)))
                result.AddRange(All(new List<Groups> { group }).Select(g => g.groupcode));
            return result.Distinct().ToList();
        }

        private static IEnumerable<Groups> All(List<Groups> list)
        {
            return (list ?? new List<Groups>()).SelectMany(g => new[] { g }.Concat(All(g.childgroup)));
        }
    }
}
