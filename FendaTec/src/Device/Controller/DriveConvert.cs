/*
 * Walks a list of paragraph entities and parses each one's modeltype text as an integer cast to
 * ModelTypeEnums; a non-numeric modeltype makes int.Parse throw.
 */
using System.Collections.Generic;
using FendaTec.Enums;
using FendaTec.Models;
using FendaTec.Printers;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{
    public class DriveConvert
    {
        public void ConvertPara(List<ParagraphEntity> list)
        {
            list.ForEach(i =>
            {
                ModelTypeEnums modetype = (ModelTypeEnums)int.Parse(i.modeltype);
            });
        }
    }
}
