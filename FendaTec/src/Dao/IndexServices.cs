/*
 * Wraps each index-creation call on SKUManager or SPUManager in its own try/catch, so a failure is
 * written to the log at info level instead of propagating to the caller. Each method builds a new
 * manager for its single call, so the three can run independently.
 */
using log4net;
using System;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Dao
{
    public class IndexServices
    {
        public void CreateSKUEntityIndex()
        {
            try
            {
                new SKUManager().CreateSKUEntityIndex();
            }
            catch (Exception ex)
            {
                LogHelper.Info("SKUEntity创建索引异常：" + ex, "");
            }
        }

        public void CreateSPUEntityIndex()
        {
            try
            {
                new SPUManager().CreateSPUEntityIndex();
            }
            catch (Exception ex)
            {
                LogHelper.Info("SPUEntity创建索引异常：" + ex, "");
            }
        }

        public void CreateSKUEntityBarcodeIndex()
        {
            try
            {
                new SKUManager().CreateSKUEntityBarcodeIndex();
            }
            catch (Exception ex)
            {
                LogHelper.Info("SKUEntityBarcode创建索引异常：" + ex, "");
            }
        }
    }
}
