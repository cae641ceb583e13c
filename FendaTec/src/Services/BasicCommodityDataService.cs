/*
 * Turns the goods tables into lookup maps for the browser page in two steps. BuildSPUIndexData
 * empties SPUIndexEntity and refills it in one SQL command by joining each SPU row with its SKU,
 * stock and click-count rows. BuildCommodityData reads SPUIndexEntity records, groups uids by
 * barcode (own and extended), spucode and mnemonic, keys every record by uid, and pushes the four
 * maps to the page as script calls in batches. The page flag window.GoodsGlobalDataStatus is 0
 * while the data is being replaced and goes back to 1 only after every batch has been sent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FendaTec.Core;
using FendaTec.Dao;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services
{
    public class BasicCommodityDataService
    {
        /// <summary>
        /// 重新构建商品检索数据表
        /// </summary>
        public static void BuildSPUIndexData()
        {
            using (var db = SugarDao.Instance)
            {
                // The SELECT starts from SPUEntity and LEFT JOINs the rest, so an SPU with two
                // SKUs gives two rows and one with none gives a row whose SKU columns, uid
                // included, are null. A missing stock row leaves selloutnum null, while a missing
                // click row gives clickcount 0 through ifnull.
                var sql = @"DELETE from SPUIndexEntity ;
                                INSERT INTO SPUIndexEntity (
                                    shopcode,branchcode,uid,commodityname,skucode,spucode,barcode,extbarcodes,mnemonic,speclevel,pricing,required,saleprice,combineexptype,currentpriceflag,
                                    unitlevel,specvalues01,commodityclassify,commoditypic,commoditytype,recipes,storagemanage,unitname,returnflag,cashordernum,sortnum,plu,                                                       
                                    selloutnum,
                                    clickcount) 
                                SELECT k.shopcode,k.branchcode,k.uid,k.commodityname,k.skucode,k.spucode,k.barcode,k.extbarcodes,k.mnemonic,k.speclevel,k.pricing,k.required,p.saleprice,k.combineexptype,k.currentpriceflag,
                                        p.unitlevel,p.specvalues01,p.commodityclassify,p.commoditypic,p.commoditytype,p.recipes,p.storagemanage,p.unitname,p.returnflag,p.cashordernum,p.cashordernum,p.plu,                                                        
                                        s.sellclearstorage,
                                        ifnull(c.clickcount,0)
                                    FROM SPUEntity p
                                        LEFT JOIN SKUEntity k ON p.shopcode = k.shopcode AND p.branchcode = k.branchcode AND p.spucode = k.spucode 
                                        LEFT JOIN StockEntity s ON k.shopcode = s.shopcode AND k.branchcode = s.branchcode AND k.skucode = s.skucode
                                        LEFT JOIN SPUClickNewEntity c ON p.shopcode = c.shopcode AND p.branchcode = c.branchcode AND p.spucode = c.spucode;";
                try
                {
                    db.Ado.ExecuteCommand(sql);
                }
                catch (Exception e)
                {
                    // The exception is logged and the connection closed but not rethrown, so the
                    // caller gets no sign that the rebuild failed.
                    LogHelper.Error("数据操作异常", e);
                    db.Ado.Close();
                }
            }
        }

        /// <summary>
        /// Shared by every call to BuildCommodityData, so only one build runs at a time and a
        /// second caller's pushes follow the first one's instead of interleaving with them.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        ///  构建商品检索的查询数据
        /// </summary>
        public static void BuildCommodityData()
        {
            // The stopwatch starts before the lock is taken, so the logged time includes any wait
            // for another build.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            lock (Lock)
            {
                // All records are loaded into memory at once, and the maps are fully built before
                // anything is sent to the page.
                List<SPUIndexEntity> spulist = new SPUIndexManager().GetList();

                Dictionary<string, List<string>> barCodeKeyList = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> spuIdKeyList = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> mnemonicKeyList = new Dictionary<string, List<string>>();
                Dictionary<string, SPUIndexEntity> spuUidKeyList = new Dictionary<string, SPUIndexEntity>();

                try
                {
                    foreach (SPUIndexEntity item in spulist)
                    {
                        // A row for an SPU without SKU carries no uid and cannot be indexed.
                        if (item.uid == null)
                        {
                            continue;
                        }

                        // Add throws on a uid already seen; the catch at the end then logs it and
                        // sets the page flag to 0 before any batch is sent.
                        spuUidKeyList.Add(item.uid, item);

                        #region ======构建商品编码缓存======

                        // A code maps to every uid carrying it, in row order, so a barcode shared
                        // by several rows yields several uids.
                        // Goods without a barcode are not indexed by it; a null key would throw.
                        if (item.barcode != null)
                        {
                            if (barCodeKeyList.ContainsKey(item.barcode))
                            {
                                //自定义码
                                var s = barCodeKeyList[item.barcode];
                                s.Add(item.uid);
                                barCodeKeyList[item.barcode] = s;
                            }
                            else
                            {
                                barCodeKeyList.Add(item.barcode, new List<string> { item.uid });
                            }
                        }

                        //扩展条码
                        if (!string.IsNullOrEmpty(item.extbarcodes))
                        {
                            // Extended codes are comma separated and go into the same map as
                            // ordinary barcodes: extbarcodes "111,222" on uid A adds A under both
                            // 111 and 222. Nothing is trimmed, so "111, 222" gives the key " 222",
                            // and an extended code equal to the row's own barcode lists the uid
                            // twice.
                            string[] extbarcodearr = item.extbarcodes.Split(',');
                            if (extbarcodearr != null && extbarcodearr.Length > 0)
                            {
                                foreach (string extbarcode in extbarcodearr)
                                {
                                    if (barCodeKeyList.ContainsKey(extbarcode))
                                    {
                                        var s = barCodeKeyList[extbarcode];
                                        s.Add(item.uid);
                                        barCodeKeyList[extbarcode] = s;
                                    }
                                    else
                                    {
                                        barCodeKeyList.Add(extbarcode, new List<string> { item.uid });
                                    }
                                }
                            }
                        }

                        #endregion

                        #region ======构建SPU编码缓存======

                        // spucode has no null check, so a null value makes ContainsKey throw and
                        // ends the build through the catch. Rows are per SKU, so an SPU with
                        // several SKUs maps to all their uids.
                        if (spuIdKeyList.ContainsKey(item.spucode))
                        {
                            var s = spuIdKeyList[item.spucode];
                            s.Add(item.uid);
                            spuIdKeyList[item.spucode] = s;
                        }
                        else
                        {
                            spuIdKeyList.Add(item.spucode, new List<string> { item.uid });
                        }

                        #endregion

                        #region  ======构建助记码缓存=======

                        // Goods without a mnemonic are not indexed by it; a null key would throw.
                        if (item.mnemonic != null)
                        {
                            if (mnemonicKeyList.ContainsKey(item.mnemonic))
                            {
                                var s = mnemonicKeyList[item.mnemonic];
                                s.Add(item.uid);
                                mnemonicKeyList[item.mnemonic] = s;
                            }
                            else
                            {
                                mnemonicKeyList.Add(item.mnemonic, new List<string> { item.uid });
                            }
                        }

                        #endregion
                    }

                    // The flag goes to 0 before the page data is emptied, so it reads as not ready
                    // until the last step sets 1. Every script call is followed by a 50 ms pause,
                    // so 20 batches add one second.
                    string js = "window.GoodsGlobalDataStatus=0;";
                    CefCoreServices.Engine.NewCallbackCore("", js);
                    js = "";

                    System.Threading.Thread.Sleep(50);
                    js = "initOrEmptyGoodsGlobalData();";
                    CefCoreServices.Engine.NewCallbackCore("", js);
                    js = "";
                    System.Threading.Thread.Sleep(50);
                    #region ======更新样式 初始已存在的数据======



                    // Batch size in map entries: 10000 for the barcode and spucode maps, 2000 for
                    // the mnemonic and uid maps. For example, 25000 barcodes give back =
                    // Math.Ceiling(2.5) = 3 calls of 10000, 10000 and 5000 entries.
                    int onecnt = 10000; //每次更新的数量
                    //更新条码缓存
                    if (barCodeKeyList.Count > 0)
                    {
                        double back = Math.Ceiling((double)(barCodeKeyList.Count) / onecnt);
                        for (int i = 1; i <= back; i++)
                        {
                            // Skip and Take page through the dictionary in its enumeration order,
                            // so batch i covers entries (i-1)*onecnt to i*onecnt-1, copied into a
                            // new dictionary that serializes as one JSON object.
                            var reslist = barCodeKeyList.Skip((i - 1) * onecnt).Take(onecnt).ToDictionary(t => t.Key, t => t.Value);

                            if (reslist.Count > 0)
                            {
                                // The JSON passes through EncodeScriptParam before being placed in
                                // a single-quoted script string; the first argument names the map
                                // the batch belongs to.
                                js = "flushGoodsGlobalData('barcode','" + CefCoreServices.EncodeScriptParam.Invoke(JsonConvert.SerializeObject(reslist)) + "');";

                                CefCoreServices.Engine.NewCallbackCore("", js);
                                System.Threading.Thread.Sleep(50);
                                js = "";
                            }
                        }
                    }

                    //更新SPU编码缓存
                    if (spuIdKeyList.Count > 0)
                    {
                        double back = Math.Ceiling((double)(spuIdKeyList.Count) / onecnt);
                        for (int i = 1; i <= back; i++)
                        {
                            var reslist = spuIdKeyList.Skip((i - 1) * onecnt).Take(onecnt).ToDictionary(t => t.Key, t => t.Value);

                            if (reslist.Count > 0)
                            {
                                js = "flushGoodsGlobalData('spucode','" + CefCoreServices.EncodeScriptParam.Invoke(JsonConvert.SerializeObject(reslist)) + "');";

                                CefCoreServices.Engine.NewCallbackCore("", js);
                                System.Threading.Thread.Sleep(50);
                                js = "";
                            }
                        }
                    }

                    //更新助记缓存
                    if (mnemonicKeyList.Count > 0)
                    {
                        // onecnt stays 2000 from here on; the uid block sets the same value again.
                        onecnt = 2000;
                        double back = Math.Ceiling((double)(mnemonicKeyList.Count) / onecnt);
                        for (int i = 1; i <= back; i++)
                        {
                            var reslist = mnemonicKeyList.Skip((i - 1) * onecnt).Take(onecnt).ToDictionary(t => t.Key, t => t.Value);

                            if (reslist.Count > 0)
                            {
                                js = "flushGoodsGlobalData('mnemonic','" + CefCoreServices.EncodeScriptParam.Invoke(JsonConvert.SerializeObject(reslist)) + "');";
                                CefCoreServices.Engine.NewCallbackCore("", js);
                                System.Threading.Thread.Sleep(50);
                                js = "";
                            }
                        }
                    }

                    //更新UID商品缓存
                    if (spuUidKeyList.Count > 0)
                    {
                        onecnt = 2000;
                        double back = Math.Ceiling((double)(spuUidKeyList.Count) / onecnt);
                        for (int i = 1; i <= back; i++)
                        {
                            var reslist = spuUidKeyList.Skip((i - 1) * onecnt).Take(onecnt).ToDictionary(t => t.Key, t => t.Value);

                            if (reslist.Count > 0)
                            {
                                // Each entry carries the whole SPUIndexEntity record, sent under
                                // the name 'sku'.
                                js = "flushGoodsGlobalData('sku','" + CefCoreServices.EncodeScriptParam.Invoke(JsonConvert.SerializeObject(reslist)) + "');";
                                CefCoreServices.Engine.NewCallbackCore("", js);
                                System.Threading.Thread.Sleep(50);
                                js = "";
                            }
                        }
                    }

                    #endregion

                    // Reached only when every batch went out without an exception.
                    js = "window.GoodsGlobalDataStatus=1;";
                    CefCoreServices.Engine.NewCallbackCore("", js);

                    barCodeKeyList = null;
                    spuIdKeyList = null;
                    mnemonicKeyList = null;
                    spuUidKeyList = null;
                    js = "";
                    // The locals are cleared and a full collection forced so the maps, which can
                    // hold every record, are released before the method returns.
                    GC.Collect();

                    sw.Stop(); //结束计时
                    var gg = sw.ElapsedMilliseconds;
                    LogHelper.Info($"构建商品检索数据缓存 耗时：{gg}", "");
                }
                catch (Exception e)
                {
                    // Errors are logged at Info level and the flag set back to 0, whether the
                    // failure came before or during the batches.
                    LogHelper.Info($"构建商品检索数据缓存异常：{e}", "");
                    string js = "window.GoodsGlobalDataStatus=0;";
                    CefCoreServices.Engine.NewCallbackCore("", js);
                }
            }
        }
    }
}
