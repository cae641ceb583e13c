/*
 * Packs the user's logs and database into a zip under a per-call temp subfolder and uploads it
 * synchronously through OSSHelper. A static lock serializes calls, because the finally step wipes
 * the whole temp directory that every call shares. The zip is named from shop, branch and device
 * codes plus a timestamp and a random five-digit suffix. Success is reported only when the
 * upload's completion callback runs; other failures return IsSuccess false.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using FendaTec.Actions;
using FendaTec.Bizlogic;
using FendaTec.Core;
using FendaTec.Entity;
using FendaTec.Manager;
using FendaTec.Utils;

namespace FendaTec.Services.Common
{
    /// <summary>
    /// 上传日志和数据库
    /// </summary>
    [ServiceMapper(Mapper = "UploadUserLogsAndDB")]
    class UploadLogsAndDBService
    {
        /// <summary>
        /// The lock is static, so it covers every instance; without it, one call's cleanup could
        /// delete another call's zip mid-upload.
        /// </summary>
        private static readonly object Lock = new object();

        [ServiceMethodExecuter]
        public ServiceResult UploadUserLogsAndDB(dynamic dyc)
        {
            lock (Lock)
            {
                try
                {

                    var dir = AppDomain.CurrentDomain.BaseDirectory;
                    // 临时文件目录
                    string zipdir = "";
                    var tempPath = Path.Combine(dir, "temp");
                    // The same GUID names the temp subfolder and seeds the suffix generator below.
                    var guid = Guid.NewGuid();

                    zipdir = guid.ToString();

                    var tempdirpath = Path.Combine(tempPath, zipdir);

                    // 获取商户编号，分店编号，设备编号
                    string shopcode = LoginUserManager.Instance.UserEntity.shopcode;
                    string branchcode = LoginUserManager.Instance.UserEntity.branchcode;
                    string devcode = EnvironmentCache.Instance.DeviceUniqueCode;
                    //生成压缩包名称
                    string ZipFileName = shopcode + "_"
                        + branchcode + "_"
                        + devcode + "_" + zipdir + ".zip";
                    // The name becomes shopcode_branchcode_devcode_yyyyMMddHHmmss_NNNNN.zip; if
                    // building it fails, the empty catch keeps the GUID-based name from above.
                    try
                    {
                        // The seed is the first four bytes of the GUID, so calls within the same
                        // clock tick still get different suffixes.
                        var rd = new Random(BitConverter.ToInt32(guid.ToByteArray(), 0));
                        int a = rd.Next(10000, 100000);//产生10000~99999的随机数

                        ZipFileName = shopcode + "_"
                        + branchcode + "_"
                        + devcode + "_"
                        + DateTime.Now.ToString("yyyyMMddHHmmss") + "_"
                        +a.ToString()
                            + ".zip";

                    }
                    catch
                    {
                    }
                    #region 压缩文件还是从本地压缩文件准备出来

                    // The zip path lies inside the GUID subfolder, which the finally block removes
                    // along with the rest of temp.
                    var deskPath = Path.Combine(tempdirpath, ZipFileName);

                    //使用部分解压缩，仅上传数据库和最近的log，提高打包效率，减少文件大小
                    if (!FileHelper.UnzipUserFils(deskPath))
                    {
                        // Returning here still runs the finally cleanup.
                        return new ServiceResult
                        {
                            ErrorMessge = "压缩失败",
                            IsSuccess = false
                        };
                    }



                    #endregion
                    // Created before the upload so the completion action can mark it successful;
                    // if that action never runs, the result keeps its default values.
                    var result = new ServiceResult();

                    // The progress callback is empty, so no progress is reported; the true
                    // argument requests the synchronous mode.
                    OSSDemo.OSSHelper.PutObjectProgressCallback(deskPath, new Action<object>(
                                   (obj) =>
                                   {
                                   }
                        )
                        //同步方式
                                   , true, new Action(
                                   () =>
                                   {
                                       result.IsSuccess = true;
                                       result.ErrorMessge = "上传成功";

                                   }
                                   )
                        );

                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception, whether from packing, naming or upload, is logged and turned
                    // into a generic failure result.
                    LogHelper.Error("UploadUserLogsAndDB err", ex);
                    return new ServiceResult
                    {
                        IsSuccess = false,
                        ErrorMessge = "上传日志失败",
                    };
                }
                finally
                {
                    // Deletes the whole temp directory, not only this call's GUID subfolder.
                    DelectDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp"));
                }
            }

        }

        /// <summary>
        /// 删除文件夹以及下面的文件
        /// </summary>
        /// <param name="srcPath"></param>
        public static void DelectDir(string srcPath)
        {
            // Deletes subdirectories recursively and files one by one, then the now-empty
            // directory itself. A missing directory or a locked file is logged and swallowed,
            // which can leave part of the tree in place.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(srcPath);
                FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();  //返回目录中所有文件和子目录
                foreach (FileSystemInfo i in fileinfo)
                {
                    if (i is DirectoryInfo)            //判断是否文件夹
                    {
                        DirectoryInfo subdir = new DirectoryInfo(i.FullName);
                        subdir.Delete(true);          //删除子目录和文件
                    }
                    else
                    {
                        File.Delete(i.FullName);      //删除指定文件
                    }
                }
                // A non-recursive delete, which succeeds only because the loop above has already
                // emptied the directory.
                Directory.Delete(srcPath);
            }
            catch (Exception ex)
            {
                LogHelper.Error("DelectDir err", ex);
            }

        }

    }
}
