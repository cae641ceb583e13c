/*
 * Expands price-tag template JSON into one element list per printed tag. Each template's elements
 * are repeated printTicketNums times without changing their positions.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Models;

namespace FendaTec.Device
{
    /// <summary>
    /// 驱动价签机解析器
    /// </summary>
    class DrivePricePrinterResolver : ModelResolver
    {
        public override Object Resolver(string json)
        {
            //先解析出数据结构
            var kkk = JsonConvert.DeserializeObject<LabelTemplate>(json);

            var outs = new List<List<TemplatePropertyEntity>>();
            var labelconentlst = JsonConvert.DeserializeObject<List<TemplateEntity>>(kkk.content);
            foreach (var labelcontent in labelconentlst)
            {
                var datalist = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(labelcontent.labelTemplate));
                // A count of 0 adds no tag for that template, and int.Parse throws on non-numeric
                // text.
                var labelCount = int.Parse(labelcontent.printTicketNums);

                for (int i = 0; i < labelCount; i++)
                {
                    var labelitem = new List<TemplatePropertyEntity>();
                    foreach (var item in datalist)
                    {
                        // The same element objects go into every copy, so changing one entry later
                        // changes it in all copies of that template.
                        labelitem.Add(item);
                    }
                    outs.Add(labelitem);
                }
            }

            return outs;
        }
    }
}
