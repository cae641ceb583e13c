/*
 * Two tag-number allocators. TagnoEngine stores used tags as offsets in a list and searches a
 * half-open range circularly. TagnoManager, the one reached through GlobalContext, maps each
 * ticketcode to a tag in an inclusive range and supports automatic and manual tags. InitTagPool
 * loads that range, the stored reservations and the saved cursor. Next and FreeTagno then work on
 * this in-memory state, and each day's first use restarts numbering from the range start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaTec.Common;
using FendaTec.Dao.OrderDbContexts;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Models.Order;
using FendaTec.Utils;

namespace FendaTec.Services.InnerService
{
    /// <summary>
    /// Each taken tag n is stored as the offset n - StartPos. Next, IsExist, InsertTagno and
    /// FreeTagno all convert through StartPos, and the searched range is StartPos up to but not
    /// including EndPos.
    /// </summary>
    public class TagnoEngine
    {
        public int StartPos {
            get {
                return _startPos;
            }
            set { _startPos = value; }
        }

        public int EndPos {
            get {
                return _endPos;
            }
            set { _endPos = value; }
        }

        public List<int> UsedTagPool {
            get{
                return _usedTags;
            }
        }
        
        private int _startPos = 1;
        private int _endPos = 1000;
        private List<int> _usedTags = new List<int>();
        /// <summary>
        /// Offset where the next search starts. After Next it can equal _cap, and the modulo in
        /// Current and GetNext wraps that back to 0.
        /// </summary>
        private int _current;
        // The number of tags in [StartPos, EndPos), the range that Next counts.
        private int _cap => _endPos - _startPos;

        public TagnoEngine()
        {
        }

        public int Current()
        {
            // Example: StartPos 1 and EndPos 1000 give _cap 999, so _current 999 wraps to offset 0
            // and returns tag 1.
            return (_current % _cap) + StartPos;
        }
        
        public void ResetCurrent()
        {
            _current = 0;
        }

        public int Next() {
            // The filter keeps offsets from 0 to _cap-1, since i+StartPos>=StartPos reduces to
            // i>=0. Allocation stops once that many offsets are taken, so GetNext only searches
            // while one is free.
            if((_usedTags.Where(i=>i+StartPos>= StartPos && i+StartPos<EndPos).Count()) >= _cap)
            {
                return -1;
            }
            int no = GetNext(_current);
            if(no == -1)
            {
                return -1;
            }
            // Moves one past the offset just taken. Example with StartPos 1: offset 4 returns tag
            // 5, sets _current to 5 and saves 6.
            _current = no;
            _current++;
            TagnoCurrentContext context = new TagnoCurrentContext();
            context.SaveCurrent(_current + StartPos);
            return no+StartPos;
        }

        public int GetNext(int cur)
        {
            // Linear probe from cur mod _cap that wraps at _cap. It marks the found offset as used
            // before returning it.
            if (_cap <= 0)
            {
                return -1;
            }
            if (_usedTags.Contains(cur%_cap))
            {
                return GetNext(( cur + 1 ) % _cap);
            }
            else
            {
                _usedTags.Add(cur%_cap);
                return cur % _cap;
            }
        }

        public bool IsExist(int no)
        {
            if (_usedTags.Contains(no - StartPos))
                return true;
            return false;
        }

        public void InsertTagno(int v)
        {
            // Adds the offset with no range or duplicate check. The list can then hold the same
            // offset twice, and FreeTagno's List.Remove drops only one copy.
            _usedTags.Add(v - StartPos);
        }
       

        public void FreeTagno(int v)
        {
            _usedTags.Remove(v - StartPos);
        }

        public bool IsFull()
        {
            if (_cap <= 0)
            {
                return true;
            }
            // Counts every stored offset, including out-of-range ones that Next's filter ignores.
            if (_usedTags.Count() >= _cap)
            {
                return true;
            }
            return false;
        }
    }
    
    /// <summary>
    /// tagnoDic is the only record of which tags are taken. Keys are ticket codes, or pre-order
    /// uids loaded by InitTagPool, so manual and automatic tags share one capacity.
    /// </summary>
    public class TagnoManager
    {
        public int End{
            get {
                return end;
            }
            set {end = value;}
        }
    
        public int Start {
            get {
                return start;
            }
            set {start = value;}
        }
    
        /// <summary>
        /// Defaults hold until InitTagPool copies the stored range.
        /// </summary>
        private int start = 1;
        private int end = 999;
        public Dictionary<string, int> tagnoDic = new Dictionary<string, int>();
        TagnoCurrentContext tagnoCurrentContext = new TagnoCurrentContext();
        private TagRangeEntity tagRange = new TagRangeEntity();
        private TagRangeContext tagRangeContext = new TagRangeContext();
        /// <summary>
        /// Next candidate for automatic allocation. The value 0 means InitTagPool has not set it
        /// yet.
        /// </summary>
        private int current;

        private PreOrderStoredEntityContext context = new PreOrderStoredEntityContext();

        /// <summary>
        /// 生成下一个号牌
        /// </summary>
        /// <returns></returns>
        public ServiceResult Next(dynamic p)
        {
            ServiceResult result = new ServiceResult { IsSuccess = false };
            string orderbrand = p.orderbrand;
            string oldorderbrand = p.oldorderbrand;
            string ticketcode = p.ticketcode;
            // Daily reset: a stored expiration that is not today is stamped with today and
            // persisted. Numbering restarts at the range start, and start-1 is saved as the last
            // tag issued. tagnoDic is not cleared, so tags still held are skipped.
            if (tagRange.expiration.Date != DateTime.Now.Date)
            {
                LogHelper.Info("生成号牌:有效期不在当天重置");
                tagRange.expiration = DateTime.Now;
                tagRangeContext.UpdateTagRange(tagRange);
                current = tagRange.start;
                tagnoCurrentContext.SaveCurrent(tagRange.start - 1);
            }
            if (string.IsNullOrEmpty(orderbrand))//自动生成
            {
                // A repeat request for the same ticketcode gets the same tag back.
                if (tagnoDic.ContainsKey(ticketcode))
                {
                    LogHelper.Info($"生成号牌:该订单号牌已经生成直接返回，ticketcode：{ticketcode}，号牌：{tagnoDic[ticketcode]}");
                    result.Data = new { orderbrand = tagnoDic[ticketcode] };
                    result.IsSuccess = true;
                    return result;
                }
                //先判断剩余大小
                if (tagnoDic.Count >= (End - Start + 1))
                {
                    LogHelper.Info($"生成号牌:号牌已经使用完");
                    result.IsSuccess = false;
                    result.ErrorMessge = "号牌已经使用完";
                    return result;
                }
                current = GetNext(ticketcode, current);
                //保存到数据库
                tagnoCurrentContext.SaveCurrent(current);
                LogHelper.Info($"生成号牌(自动)返回:ticketcode：{ticketcode}，号牌：{current}");
                // Post-increment: the response carries the tag just found, and the next call
                // starts searching one higher.
                result.Data = new { orderbrand = current++ };
                result.IsSuccess = true;
                return result;
            }
            else//手动号牌
            {
                //先判断是否含有手动号牌
                if (IsExist(StringHelper.ToInt(orderbrand, 0)))
                {
                    result.IsSuccess = false;
                    return result;
                }
                //是否位未付款订单占用
                var count = context.QueryUserTags().Count(t =>t.orderbrand== orderbrand);
                if (count > 0)
                {
                    result.IsSuccess = false;
                    return result;
                }
                if (!string.IsNullOrEmpty(oldorderbrand))
                {
                    if(orderbrand != oldorderbrand)
                    {
                        // Releasing this ticket's previous tag also removes its dictionary key, so
                        // the Add below can succeed.
                        FreeTagno(ticketcode);
                    }
                }
                // Dictionary.Add throws if ticketcode still has an entry, for example when
                // oldorderbrand is empty. This method has no catch.
                tagnoDic.Add(ticketcode, StringHelper.ToInt(orderbrand, 0));
                result.Data = new { orderbrand };
                result.IsSuccess = true;
                LogHelper.Info("生成号牌(手动)返回:ticketcode：" + ticketcode + "，号牌：" + orderbrand);
                return result;
            }
        }

        private int GetNext(string ticketcode, int cur)
        {
            // Wraps to Start past End, then steps upward to the first value not in tagnoDic.
            // Example: Start 1, End 999, cur 999 taken, then 1000 wraps to 1. The mapping is
            // recorded here, before the caller saves it.
            if (cur > End)
                cur = Start;
            if (!tagnoDic.ContainsValue(cur))
            {
                tagnoDic.Add(ticketcode, cur);
                return cur;
            }
            cur++;
            return GetNext(ticketcode, cur);
        }

        /// <summary>
        /// 初始化号牌池
        /// </summary>
        public void InitTagPoolDuringLoginAfter()
        {
            LogHelper.Info($"登陆时初始化号牌，当前号牌:{current}", "getorderbrand");
            // Runs only when current is still 0. Because ResetCurrent sets current to start-1,
            // with Start 1 a reset also makes the next login reinitialize.
            if (current == 0)
            {
                InitTagPool();
            }
        }

        public void InitTagPool()
        {
            try
            {
                // Replaces the dictionary, so tags issued in memory since the last load are
                // dropped. Only reservations found in the pre-order store come back, keyed by uid.
                tagnoDic = new Dictionary<string,int>();
                //待结算未完成订单
                //预下单时候已分配的暂存的剩余
                PreOrderStoredEntityContext preOrderContext = new PreOrderStoredEntityContext();
                preOrderContext.QueryUserTags().ForEach((i) => {
                    tagnoDic.Add(i.uid, StringHelper.ToInt(i.orderbrand, 0));
                });
                //取上次的号牌
                tagRange = tagRangeContext.QueryRange();
                if (tagRange == null)//目前不允许为空
                {
                    // With no stored range, a default 1 to 999 range is inserted.
                    tagRange = tagRangeContext.InsertTagRange(1, 999);
                }
                start = tagRange.start;
                end = tagRange.end;
                if(tagRange.expiration.Date != DateTime.Now.Date)
                {
                    LogHelper.Info("初始化号牌:有效期不在当天重置");
                    tagRange.expiration = DateTime.Now;
                    tagRangeContext.UpdateTagRange(tagRange);
                    current = tagRange.start;
                    tagnoCurrentContext.SaveCurrent(start-1);
                }
                else
                {
                    // Resumes one past the saved tag, so a saved 42 gives 43. A saved -1 restarts
                    // at Start.
                    int last = tagnoCurrentContext.GetCurrent();
                    if (last == -1)
                    {
                        current = start;
                    }
                    else
                    {
                        last++;
                        current = last;
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Failures are only logged, so tagnoDic may hold just part of the stored
                // reservations and the range fields may keep earlier values.
                LogHelper.Error($"初始化号牌异常，当前号牌:{current}", ex);
            }
        }

        /// <summary>
        /// 查找是否存在此号牌
        /// </summary>
        /// <param name="no"></param>
        /// <returns></returns>
        public bool IsExist(int no)
        {
            // Linear scan over all held tags.
            return tagnoDic.ContainsValue(no);
        }

        /// <summary>
        /// 释放号牌
        /// </summary>
        /// <param name="ticketcode"></param>
        /// <param name="isTiketOrder"></param>
        public void FreeTagno(string ticketcode, bool isTiketOrder = false)
        {
            if (tagnoDic.ContainsKey(ticketcode))
            {
                // An unknown ticketcode is ignored.
                int n = tagnoDic[ticketcode];
                LogHelper.Info($"释放号牌，ticketcode:{ticketcode},orderbrand:{n}", "FreeTagno");
                tagnoDic.Remove(ticketcode);
            }
        }

        public void ResetCurrent()
        {
            // Saves start-1 in the same form as the daily reset, so InitTagPool's saved+1 resumes
            // at Start.
            current = start - 1;
            tagnoCurrentContext.SaveCurrent(current);
        }
    }
}
