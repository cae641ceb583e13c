/*
 * Internal bit flags for where logs are kept; NotSave is zero, and SaveInDB | SaveInDisk gives
 * 0x30000.
 */
using System;

namespace FendaTec.Enums
{
    [Flags, Serializable]
    enum LogSaveOptionEnum
    {
        NotSave = 0,          //不保存
        SaveInDB = 0x10000,   //保存数据库
        SaveInDisk = 0x20000, //保存磁盘文件
        SaveInCloud = 0x40000 //保存文件服务器
    }
}
