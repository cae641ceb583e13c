/*
 * Key-value settings store over ConfigInfoEntity rows, with two key schemes. SetDataToCache,
 * getDataToCache and getDataToCacheForFront append the logged-in user's shopcode, branchcode and
 * userid to the key, so each user at each shop and branch keeps a separate value. SetConfig,
 * GetConfig and getDataToCacheForFrontPure use the key as given. Writes fetch the stored row or a
 * new entity through GetConfigInfoEntity, then call Saveable, so one call both creates and
 * updates. A value must be read with the same scheme it was written with, since a suffixed key
 * never equals its bare form.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using FendaTec.Dao;
using FendaTec.Manager;
using FendaTec.Models;
using FendaTec.Utils;

namespace FendaTec.Dao.DbManagers
{
    public class ConfigInfoEntityManager : DbContext<ConfigInfoEntity>
    {
        public ConfigInfoEntityManager()
        {
            //判断表是否已经存在，不存在则创建
            if (!base.Db.DbMaintenance.IsAnyTable(typeof(ConfigInfoEntity).Name, false))
            {
                //初始化（创建表、索引、视图、列信息）
                base.Db.CodeFirst.InitTables<ConfigInfoEntity>();
            }
        }

        /// <summary>
        /// 单个插入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertConfigInfoEntity(ConfigInfoEntity model)
        {
            int k = base.Db.Insertable<ConfigInfoEntity>(model).ExecuteCommand();
            return k;
        }

        /// <summary>
        /// 单个插入或更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int SaveOrUpdateConfigInfoEntity(ConfigInfoEntity model)
        {
            int k = base.Db.Saveable<ConfigInfoEntity>(model).ExecuteCommand();
            return k;
        }

        /// <summary>
        /// 将数据存到Configinfo关中（切记保存到缓存里）
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        /// <returns></returns>
        public bool SetDataToCache(string key, string value)
        {
            // An empty or null key is rejected before any lookup. getDataToCache has no such
            // check.
            if (string.IsNullOrEmpty(key)) return false;
            // Requires a logged-in UserEntity. Example: key "printer" with shopcode "S1",
            // branchcode "B2" and userid "U3" becomes "printerS1B2U3".
            key = key + LoginUserManager.Instance.UserEntity.shopcode + LoginUserManager.Instance.UserEntity.branchcode + LoginUserManager.Instance.UserEntity.userid;
            ConfigInfoEntity e = this.GetConfigInfoEntity(key);
            e.key = key;
            e.value = value;
            // True only when Saveable reports at least one affected row.
            return this.SaveOrUpdateConfigInfoEntity(e) > 0;
        }

        /// <summary>
        /// 从Configinfo关中获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns>value</returns>
        public string getDataToCache(string key)
        {
            // Builds the same suffixed key as SetDataToCache, so it reads what that method wrote
            // for the current user.
            key = key + LoginUserManager.Instance.UserEntity.shopcode + LoginUserManager.Instance.UserEntity.branchcode + LoginUserManager.Instance.UserEntity.userid;
            string value = "";
            // First yields null when no row matches, and the ?? fallback then takes the value of a
            // fresh entity instead of failing.
            value = (Db.Queryable<ConfigInfoEntity>().Where(m => m.key == key)?.First() ?? new ConfigInfoEntity()).value;
            return value;
        }

        /// <summary>
        /// 根据参数名称获取参数值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string GetConfig(string key)
        {
            string value = "";
            value = (Db.Queryable<ConfigInfoEntity>().Where(m => m.key == key)?.First() ?? new ConfigInfoEntity()).value;
            return value;
        }

        /// <summary>
        /// 根据参数名称设置参数值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetConfig(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            // Stores the bare key with no user suffix, so GetConfig, not getDataToCache, reads it
            // back.
            var configInfoEntityManager = new ConfigInfoEntityManager();
            ConfigInfoEntity e = configInfoEntityManager.GetConfigInfoEntity(key);
            e.key = key;
            e.value = value;
            return configInfoEntityManager.SaveOrUpdateConfigInfoEntity(e) > 0;
        }

        /// <summary>
        /// 从Configinfo关中获取数据
        /// </summary>
        /// <param name="key"></param>
        /// <returns>value</returns>
        public dynamic getDataToCacheForFront(string key)
        {
            // The null-conditional reads let this run with no logged-in user. Null parts
            // concatenate as empty text, so the key stays as passed.
            key = key + LoginUserManager.Instance.UserEntity?.shopcode + LoginUserManager.Instance.UserEntity?.branchcode + LoginUserManager.Instance.UserEntity?.userid;
            string value = (Db.Queryable<ConfigInfoEntity>().Where(m => m.key == key)?.First() ?? new ConfigInfoEntity()).value;
            try
            {
                // Parses the stored text as JSON into a dynamic object. Text that is not valid
                // JSON is logged and returned as the raw string.
                return JsonConvert.DeserializeObject(value);
            }
            catch (Exception ex)
            {
                LogHelper.Error("getConfig转换异常", ex);
                return value;
            }
        }

        /// <summary>
        /// 根据参数名称获取参数
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public ConfigInfoEntity GetConfigInfoEntity(string key)
        {
            // Never returns null: a missing key gives a new entity, whose key and value the
            // setters fill in before saving.
            return Db.Queryable<ConfigInfoEntity>().Where(m => m.key == key)?.First() ?? new ConfigInfoEntity();
        }

        /// <summary>
        /// 从Configinfo关中获取数据不做key拼接
        /// </summary>
        /// <param name="key"></param>
        /// <returns>value</returns>
        public object getDataToCacheForFrontPure(string key)
        {
            string value = (Db.Queryable<ConfigInfoEntity>().Where(m => m.key == key)?.First() ?? new ConfigInfoEntity()).value;
            try
            {
                // Unwraps a JSON string literal: stored text "abc" including its quotes returns
                // abc without them. Text that cannot be read as a JSON string, such as unquoted
                // abc, is logged and returned unchanged.
                return JsonConvert.DeserializeObject<string>(value);
            }
            catch (Exception ex)
            {
                LogHelper.Error("getDataToCacheForFrontPure转换异常", ex);
                return value;
            }
        }

    }
}
