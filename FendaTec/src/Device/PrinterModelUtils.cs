/*
 * Manages stored printer templates (PrinterModel rows). It can add one or many templates from
 * JSON, load a list from a JSON file the user picks, and switch which template of a given
 * modeltype is enabled. Each database step opens a child container that registers
 * PrinterModelManager as DbContext<PrinterModel>, and disposes it afterwards. Enabling writes
 * status "1", and ClosePrinterModel first writes "0" to the template that GetInitModelEntity
 * returns for that modeltype. Results reach an optional listener as a ResponseEntity, and export
 * is left to subclasses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using FendaTec.Bean;
using FendaTec.Config;
using FendaTec.Core;
using FendaTec.Core.Container;
using FendaTec.Core.InterFaces.PrintModuleI;
using FendaTec.Dao;
using FendaTec.Models;
using FendaTec.Utils;
using log4net;
using System.Reflection;
using FendaTec.Actions;

namespace FendaTec.Device
{
    public abstract class PrinterModelUtils : ServiceSupplyLogic,IPrinterModelUtils
    {
        /// <summary>
        /// One log4net logger for the declaring type, shared by all instances and subclasses.
        /// </summary>
        internal static  log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void AddPrinterModel(string json, Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                 // Invalid JSON, or JSON that parses to null and then fails on the next line, is
                 // caught and reported as Failed.
                 PrinterModel printerModel = JsonConvert.DeserializeObject<PrinterModel>(json);
                    // The current time overwrites any createtime in the JSON, stored as the string
                    // form of the converted long.
                    printerModel.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                    // AddModel catches its own errors and returns false, so insert failures land
                    // in this else branch rather than in the catch.
                    if (AddModel(printerModel))
                    {
                        responseEntity.code = ResponseCode.SUCCESS;
                    }
                    else
                    {
                        responseEntity.code = ResponseCode.Failed;
                    }
     
            }
            catch(Exception e)
            {
                logger.Error("AddPrinterModel", e);
                responseEntity.code = ResponseCode.Failed;
            }
            // The listener is called once, after either branch.
            if (listener != null)
                listener(responseEntity);
        }

        /// <summary>
        /// 添加所有模板
        /// </summary>
        /// <param name="json"></param>
        /// <param name="listener"></param>
        public void AddPrinterModelAll(string json, Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            try
            {
                List<PrinterModel> printerModels = JsonConvert.DeserializeObject<List<PrinterModel>>(json);
                int count = 0;
                // Items are inserted one at a time; an item whose insert fails is skipped and the
                // rest continue.
                printerModels.ForEach(i =>
                {
                    i.createtime = DateUtils.ConvertDataTimeToLong(DateTime.Now).ToString();
                    if (AddModel(i))
                        count++;
                });
                // SUCCESS is reported even when nothing was inserted. The message carries the
                // count, so 3 of 5 inserted gives a count of 3.
                responseEntity.code = ResponseCode.SUCCESS;
                responseEntity.msg = string.Format("添加成功{0}套模板", count.ToString());
            }
            catch (Exception e)
            {
                logger.Error("AddPrinterModel", e);
                responseEntity.code = ResponseCode.Failed;
            }
            if (listener != null)
                listener(responseEntity);
        }

        private bool AddModel(PrinterModel p)
        {
            bool bo = false;
            try
            {
                // Any incoming guid is replaced, so adding the same JSON twice creates two rows.
                p.guid = Guid.NewGuid().ToString();
                // When the new template arrives enabled, the currently enabled one of its
                // modeltype is closed first. If that close throws, nothing is inserted and false
                // is returned.
                if ("1".Equals(p.status))
                    ClosePrinterModel(p.modeltype);
                using (ContainerFac containerFac = RootFac.Root.CreateChild().Register<DbContext<PrinterModel>, PrinterModelManager>())
                {
                    (containerFac.GetService<DbContext<PrinterModel>>() as PrinterModelManager).Db.Insertable(p).ExecuteCommand();
                }
                // Reached only when the insert returns without throwing; the affected row count is
                // not checked.
                bo = true;
            }
            catch (Exception ex)
            {
                logger.Error("AddPrinterModel", ex);
            }
            return bo;
        }

        /// <summary>
        /// 导入模板
        /// </summary>
        /// <param name="listener"></param>
        public void ImportPrinterModel(Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Starts as Failed, so cancelling the dialog or picking a file that does not exist
            // reports Failed with no message.
            responseEntity.code = ResponseCode.Failed;
            try
            {
                // OpenFileDialog needs an STA thread. Showing it from another thread throws, and
                // that is reported as the import error.
                using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Multiselect = false;
                    dialog.Title = "请选择模板";
                    dialog.Filter = "JSON(.json)|*.json;";
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && File.Exists(dialog.FileName))
                    {
                        using (StreamReader file = new StreamReader(dialog.FileName))
                        {
                            // The parsed list is only returned in data; nothing is written to the
                            // database here.
                            List<PrinterModel> printerModels = JsonConvert.DeserializeObject<List<PrinterModel>>(file.ReadToEnd());
                            responseEntity.data = printerModels;
                            responseEntity.code = ResponseCode.SUCCESS;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                responseEntity.msg = "导入模板异常";
                logger.Error("ImportPrinterModel err",e);
            }
            if (listener != null)
                listener(responseEntity);

        }


        /// <summary>
        /// Subclasses decide how the template JSON is written out.
        /// </summary>
        public abstract void ExportPrinterModel(string json,Action<object> listener);


        /// <summary>
        /// 对应modeltype关闭模板
        /// </summary>
        /// <param name="type"></param>
        private void ClosePrinterModel(string type)
        {
            using (ContainerFac containerFac = RootFac.Root.CreateChild().Register<DbContext<PrinterModel>, PrinterModelManager>())
            {
                var dao = containerFac.GetService<DbContext<PrinterModel>>() as PrinterModelManager;
                // Finds the template to close by modeltype, and nothing changes if none is found.
                // Exceptions are not caught here and reach the caller's handler.
                var p = dao.GetInitModelEntity(type);
                if (p != null)
                {
                    p.status = "0";
                    dao.EditModel(p);
                }
            }
        }

        /// <summary>
        /// 开启模板
        /// </summary>
        /// <param name="guid"></param>
        public void InitPrinterModel(string guid, Action<object> listener)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Stays Failed, with no message, when no template has the given guid.
            responseEntity.code = ResponseCode.Failed;
            try
            {
                using (ContainerFac containerFac = RootFac.Root.CreateChild().Register<DbContext<PrinterModel>, PrinterModelManager>())
                {
                    var dao = containerFac.GetService<DbContext<PrinterModel>>() as PrinterModelManager;
                    var p = dao.GetModelEntityByGuid(guid);
                    if (p != null)
                    {
                        // Runs before the status change, so the template currently enabled for
                        // this modeltype is closed before this one is enabled.
                        ClosePrinterModel(p.modeltype);
                        p.status = "1";
                        dao.EditModel(p);
                        responseEntity.code = ResponseCode.SUCCESS;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("InitPrinterModel err", e);
                responseEntity.msg = "启用模板异常";
            }
            if (listener != null)
                listener(responseEntity);

        }


    }
}
