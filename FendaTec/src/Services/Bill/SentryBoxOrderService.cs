/*
 * Stores and restores a bill's sentry-box order data in one record per ticket code. The record
 * holds the car, booth and goods detail lists as JSON text, plus the market name, market code and
 * cashier telephone. SaveSentryBoxOrder inserts the record when none exists for the ticket and
 * otherwise overwrites it. QuerySentryBoxOrder deserializes a stored record back onto the bill.
 * Both log and swallow exceptions, returning false or the bill as it stands.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using FendaTec.Actions;
using FendaTec.Common;
using FendaTec.Dao.DbManagers;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Services.Bill
{
    public class SentryBoxOrderService : ServiceSupplyLogic
    {
        SentryBoxOrderManager sentryBoxOrderManager = new SentryBoxOrderManager();
        public bool SaveSentryBoxOrder(BillEntity _bill)
        {
            bool isResult = false;
            try
            {
                if (string.IsNullOrEmpty(_bill.ticketcode)) return isResult;
                // The lookup runs on every pass, so only the first pass of a new ticket inserts and
                // the later ones update that record.
                foreach (var spu in _bill.commoditys)
                {
                    // The loop never uses the line itself, so the line count only sets how many
                    // times the same data is written. An empty list writes nothing and returns
                    // false, and a null list throws into the catch.
                    var searchData = sentryBoxOrderManager.GetSentryBoxOrder(_bill.ticketcode);
                    if (searchData == null)//新增
                    {
                        var addData = new SentryBoxOrderEntity();
                        addData.ticketcode = _bill.ticketcode;
                        // Each list is stored as JSON text; a null list is stored as the text
                        // null.
                        addData.carIdetails = JsonConvert.SerializeObject(_bill.cardetails);
                        addData.boothdetails = JsonConvert.SerializeObject(_bill.boothdetails);
                        addData.goodsdetails = JsonConvert.SerializeObject(_bill.goodsdetails);
                        addData.marketname = _bill.marketname;
                        addData.marketcode = _bill.marketcode;
                        addData.cashiertelephone = _bill.cashiertelephone;
                        addData.createtime = DateTime.Now;
                        addData.updatetime = DateTime.Now;
                        // isResult keeps only the outcome of the last pass: three lines give one
                        // insert and two updates, and the last update decides the result.
                        isResult = sentryBoxOrderManager.SaveSentryBoxOrder(addData) > 0;
                    }
                    else//修改
                    {
                        // createtime is left as first stored; only updatetime moves.
                        searchData.ticketcode = _bill.ticketcode;
                        searchData.carIdetails = JsonConvert.SerializeObject(_bill.cardetails);
                        searchData.boothdetails = JsonConvert.SerializeObject(_bill.boothdetails);
                        searchData.goodsdetails = JsonConvert.SerializeObject(_bill.goodsdetails);
                        searchData.marketname = _bill.marketname;
                        searchData.marketcode = _bill.marketcode;
                        searchData.updatetime = DateTime.Now;
                        searchData.cashiertelephone = _bill.cashiertelephone;
                        isResult = sentryBoxOrderManager.UpdateSentryBoxOrder(searchData) > 0;
                    }
                }
                return isResult;
            }
            catch (Exception ex)
            {
                LogHelper.Error("SaveSentryBoxOrder:异常", ex);
                return isResult;
            }
        }
        /// <summary>
        /// Reverses SaveSentryBoxOrder. When there is a ticket code and a stored record, its
        /// deserialized lists and its market and cashier fields replace those on the bill.
        /// </summary>
        public BillEntity QuerySentryBoxOrder(BillEntity _bill)
        {
            try
            {
                if (string.IsNullOrEmpty(_bill.ticketcode)) return _bill;
                var searchData = sentryBoxOrderManager.GetSentryBoxOrder(_bill.ticketcode);
                if (searchData != null)
                {
                    // A list stored as the text null comes back as null. If a stored field cannot
                    // be parsed, the catch returns the bill with whatever fields were assigned
                    // before it.
                    _bill.cardetails = JsonConvert.DeserializeObject<List<CarDetailEntity>>(searchData.carIdetails);
                    _bill.boothdetails = JsonConvert.DeserializeObject<List<BoothDetailEntity>>(searchData.boothdetails);
                    _bill.goodsdetails = JsonConvert.DeserializeObject<List<GoodsDetailEntity>>(searchData.goodsdetails);
                    _bill.marketname = searchData.marketname;
                    _bill.marketcode = searchData.marketcode;
                    _bill.cashiertelephone = searchData.cashiertelephone;
                }
                return _bill;
            }
            catch (Exception ex)
            {
                LogHelper.Error("QuerySentryBoxOrder:异常", ex);
                return _bill;
            }
        }
    }
}
