using Newtonsoft.Json;

namespace FendaTec.Models
{
    /// <summary>
    /// 电子秤读数。秤驱动返回的对象经 JSON 转入本类(名称不分大小写),重量、皮重以克为单位的整数文本。
    /// </summary>
    public class EScaleReceiveEntity
    {
        /// <summary>
        /// 净重(扣皮、置零、倍率之后)
        /// </summary>
        public string weight { get; set; }

        /// <summary>
        /// 稳定:1 稳定 0 不稳定
        /// </summary>
        public string stable { get; set; }

        /// <summary>
        /// 皮重(乘倍率之后)
        /// </summary>
        public string tare { get; set; }

        /// <summary>
        /// 去皮状态:1 已去皮 0 未去皮
        /// </summary>
        public string tarestatus { get; set; }

        /// <summary>
        /// 未乘倍率的净重
        /// </summary>
        public string rareweight { get; set; }

        /// <summary>
        /// 未乘倍率的皮重
        /// </summary>
        public string raretareweight { get; set; }

        #region 驱动以其它名称返回的同一读数(只读入,不写出)
        [JsonProperty] private string netWeight { set { weight = value; } }

        [JsonProperty] private string NetworkWeight { set { weight = value; } }

        [JsonProperty] private string wt { set { weight = value; } }

        [JsonProperty] private string Content { set { weight = value; } }

        [JsonProperty] private string Item1 { set { weight = value; } }

        [JsonProperty] private string tareWeight { set { tare = value; } }

        [JsonProperty] private string isstable { set { stable = value; } }
        #endregion

        /// <summary>
        /// 读数相同(各项文本相等)即相等
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as EScaleReceiveEntity;
            return other != null
                && weight == other.weight
                && stable == other.stable
                && tare == other.tare
                && tarestatus == other.tarestatus
                && rareweight == other.rareweight
                && raretareweight == other.raretareweight;
        }

        public override int GetHashCode()
        {
            return (weight + "|" + stable + "|" + tare + "|" + tarestatus + "|" + rareweight + "|" + raretareweight).GetHashCode();
        }
    }
}
