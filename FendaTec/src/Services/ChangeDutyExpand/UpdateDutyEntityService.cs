/*
 * Marks failed or cached duty records as "updated" when they pass two checks, then saves every
 * such record in one EditDutyEntity call. Records that fail either check are left untouched, and
 * the result of the edit is not inspected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Dao;
using FendaTec.Entity;
using FendaTec.Models;

namespace FendaTec.Services.ChangeDutyExpand
{
    public class UpdateDutyEntityService
    {
        public void UpdateDutyEntity()
        {
            var result = new ServiceResult();
            var _dutyEntityManager = new DutyEntityManager();
            List<DutyEntity> updateList = new List<DutyEntity>();
            //修改失败状态为已修改成功
            var faildDutyorCachedList = _dutyEntityManager.GetFailedOrCachedDutyList();
            if (faildDutyorCachedList != null && faildDutyorCachedList.Count > 0)
            {
                foreach (var item in faildDutyorCachedList)
                {
                    // Shop codes of nine characters or fewer are skipped, so an eight-character
                    // code stays unchanged.
                    if (item.changedutyshopcode.Length<=9)
                    {
                        continue;
                    }
                    // Only records whose duty JSON begins with an opening brace are kept.
                    if (!(item.dutyjson.IndexOf('{') == 0))
                    {
                        continue;
                    }
                    item.status = "updated";
                    updateList.Add(item);
                }
                // The save is skipped when no record qualified.
                if (updateList.Any())
                {
                    var updateResult = _dutyEntityManager.EditDutyEntity(updateList);
                }
            }
        }
    }
}
