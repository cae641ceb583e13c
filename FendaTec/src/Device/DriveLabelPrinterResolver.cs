/*
 * Expands a label template into one element list per printed label, repeating each element across
 * labelrow labels placed side by side. The horizontal pitch is the label width plus labelinterval,
 * and each copy is shifted by its column number times that pitch.
 */
using System;
using System.Collections.Generic;
using FendaTec.Models;
using log4net;
using Newtonsoft.Json;

namespace FendaTec.Device
{
    class DriveLabelPrinterResolver : ModelResolver
    {
        public override Object Resolver(string json)
        {
            //先解析出数据结构
            var outtk = JsonConvert.DeserializeObject<LabelTemplate>(json);
            // width, labelinterval and labelrow arrive as strings; int.Parse throws on empty or
            // non-numeric text, which aborts the whole call.
            var width = int.Parse(outtk.width);
            var labelinterval = int.Parse(outtk.labelinterval);
            var labelrow = int.Parse(outtk.labelrow);

            // Example: width 40 and labelinterval 2 give a pitch of 42.
            var withdis = labelinterval + width;//实际间隔 = 每张标签间隔 + 当前标签宽度

            var outs = new List<List<TemplatePropertyEntity>>();
            
            var labelconentlst = JsonConvert.DeserializeObject<List<TemplateEntity>>(outtk.content);
            foreach (var labelcontent in labelconentlst)
            {
                // Serializing labelTemplate and reading it back turns whatever shape it was read
                // as into typed TemplatePropertyEntity items.
                var datalist = JsonConvert.DeserializeObject<List<TemplatePropertyEntity>>(JsonConvert.SerializeObject(labelcontent.labelTemplate));
                // A printTicketNums of 0 produces no label for that template.
                var labelCount = int.Parse(labelcontent.printTicketNums);

                for (int i = 0; i < labelCount; i++)
                {
                    var labelitem = new List<TemplatePropertyEntity>();
                    foreach (var item in datalist)
                    {
                        // The copies of one element are added next to each other, so each label
                        // list is ordered by element and then by column. With a pitch of 42 and
                        // directionX "10", a labelrow of 3 yields X values 10, 52 and 94.
                        for (int c = 0; c < labelrow; c++)
                        {
                            var entity = new TemplatePropertyEntity()
                            {
                                angle = item.angle,
                                barcodesize = item.barcodesize,
                                directionY = item.directionY,
                                disX = item.disX,
                                disY = item.disY,
                                font = item.font,
                                height = item.height,
                                isBarCode = item.isBarCode,
                                isEdit = item.isEdit,
                                name = item.name,
                                text = item.text,
                                directionX = (int.Parse(item.directionX) + c * withdis).ToString()//实际位置 = 当前位置 + n*实际间隔
                            };

                            labelitem.Add(entity);
                        }
                    }
                    outs.Add(labelitem);
                }
            }

            return outs;
        }
    }
}
