/*
 * Reads a contactless IC card through a reader library. It opens the reader on a serial port; each
 * read then finds a single card, authenticates one sector with a fixed key and reads three of its
 * blocks. Each block is read as 16 bytes, turned into hex text and decrypted with DES, giving the
 * card chip number, shop code and branch code. The reader handle is a static field, so SetDevice,
 * CloseDevice and reads on any instance share one open reader.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FendaTec.Common;
using FendaTec.Core.InterFaces;
using FendaTec.Entity;
using FendaTec.Models;
using FendaTec.Services.ICCard;
using FendaTec.Utils;

namespace FendaTec.Device.Controller
{


    public class ICCardController : IDeviceProperty
    {
        private DeviceInstance _DeviceInfo;
        public DeviceInstance DeviceInfo { get => _DeviceInfo; set => _DeviceInfo = value; }

        /// <summary>
        /// Sector holding the card data. With 4 blocks per sector, its blocks start at 6 * 4 = 24.
        /// </summary>
        private static int sec = 6;//扇区号
        /// <summary>
        /// Hex text that GetIDCardInfo turns into the reader key; only its first 12 characters are
        /// converted.
        /// </summary>
        private static string skey = "YOUR_KEY_HEX";//扇区密钥
        /// <summary>
        /// Its ASCII bytes serve as both the DES key and the IV in Decrypt. DES takes an 8-byte
        /// key, so this must be 8 ASCII characters.
        /// </summary>
        public static string Deskey = "CHANGEME";

        /// <summary>
        /// 读写器设备号
        /// </summary>
        private static int icdev;


        public virtual bool SetDevice(DeviceInstance device)
        {
            int port = 0;
            int baud = 0;
            // Only linktype "2" reads port and baud; every other link type opens the reader with
            // port 0 and baud 0.
            if ("2".Equals(device.linktype))
            {// 链接方式： 1==网络 2==端口 3==USB 4==LPT
                if (!SerialPort.GetPortNames().ToList().Contains(device.port))
                    throw new Exception("找不到串口");
                // Example: "COM3" becomes 3 - 1 = 2.
                port = StringHelper.ToInt(device.port.Replace("COM", ""), 0) - 1; // 传入设备为 COM1 则传入发卡器参数为0 COM2则为1
                baud = StringHelper.ToInt(device.baudrate, 0);
            }
            byte[] state = new byte[30];
            // Fills the buffer with the library version text, which is used only in the log line.
            ICCardCommon.lib_ver(state);
            string  intver = Encoding.ASCII.GetString(state);

            // A handle above zero means the reader opened. It stays in the static icdev until
            // CloseDevice.
            icdev = ICCardCommon.rf_init((Int16)port, baud);
            if (icdev > 0)
            {
                byte[] status = new byte[30];
                ICCardCommon.rf_get_status(icdev, status);
                string statusstr = Encoding.ASCII.GetString(status);
                LogHelper.Info($"打开串口成功 硬件Ver:{statusstr},接口Ver:{intver}");
                ICCardCommon.rf_beep(icdev, 5);
                return true;
            }
            else
            {
                LogHelper.Info($"SetDevice 组件不存在");
                return false;
            }
        }
        public bool CloseDevice()
        {
            if (icdev > 0)
            {
                ICCardCommon.rf_exit(icdev);
                // Reset to 0 so later reads treat the reader as closed and return a failed result.
                icdev = 0;
            }
            return true;
        }

        public void TestDevice()
        {
        }


        #region 读IC卡
        /// <summary>
        ///  读取IC卡
        /// </summary>
        /// <returns></returns>
        public ServiceResult GetIDCardInfo()
        {
            ServiceResult ret = new ServiceResult() { IsSuccess = false };
            // With no open reader, the result is returned with IsSuccess false and no message.
            if (icdev > 0)
            {
                // 1、找卡    寻卡方式：(0=IDLE/1=ALL)；这里设置寻天线范围内所有卡
                ICCardUtils.rf_reset(icdev, 3);

                ushort TagType;
                if (ICCardUtils.rf_request(icdev, (char)1, out TagType) != 0)
                {
                    ret.ErrorMessge = "请放IC卡";
                    return ret;
                }

                // 2、防碰撞，使画面中只有１张卡
                uint Snr;                //卡号
                if (ICCardUtils.rf_anticoll(icdev, (char)0, out Snr) != 0)
                {
                    ret.ErrorMessge = "未找到IC卡";
                    return ret;
                }
                // 3、将指定序列号的卡激活到工作区中
                byte Size;
                if (ICCardUtils.rf_select(icdev, Snr, out Size) != 0)
                {
                    ret.ErrorMessge = "寻卡失败";
                    return ret;
                }

                // Room for the 6 key bytes that 12 hex characters produce.
                byte[] key = new byte[7];
                ICCardCommon.a_hex(Encoding.ASCII.GetBytes(skey), key, 12);
                //4、将密码载入读写器
                if (ICCardCommon.rf_load_key(icdev, 0, (char)sec, key) != 0)
                {
                    ret.ErrorMessge = "装载密码失败";
                    return ret;
                }

                // 5、验证密码
                if (ICCardUtils.rf_authentication(icdev, 0, sec) != 0)
                {
                    ret.ErrorMessge = "密码认证失败";
                    return ret;
                }
                // The three reads take blocks 24, 25 and 26 in that order. A block that fails to
                // read gives "".
                var idstr = new ICCardResponse
                {
                    cardchipno = ReadData(sec * 4),
                    shopcode = ReadData(sec * 4 + 1),
                    branchcode = ReadData(sec * 4 + 2)
                };

                //如果数据为空，提示数据读取失败
                if (string.IsNullOrEmpty(idstr.cardchipno) || string.IsNullOrEmpty(idstr.shopcode))
                {
                    // Branch code may be empty; only chip number and shop code are required.
                    ret.ErrorMessge = "IC卡数据读取失败";
                    return ret;
                }

                // The beep sounds only on success, after all data checks pass.
                ICCardCommon.rf_beep(icdev, 5);
                ret.IsSuccess = true;
                ret.Data = idstr;
                ret.ErrorMessge = "IC卡数据读取成功！";
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="blocknr"></param>
        /// <returns></returns>
        private string ReadData(int blocknr)
        {
            // tx receives the 16 raw block bytes from rf_read; rx receives their 32-character hex
            // form.
            byte[] tx = new byte[16 + 16];
            byte[] rx = new byte[32 + 32];
            for (int i = 0; i < 16; i++)
            {
                tx[i] = 0;
            }
            for (int i = 0; i < 32; i++)
            {
                rx[i] = 0;
            }
            ICCardResponse info = new ICCardResponse();
            // A return of 0 from rf_read means success; any other code makes the block read as "".
            if (ICCardUtils.rf_read(icdev, blocknr, tx) == 0)
            {
                ICCardCommon.hex_a(tx, rx, 32);
                // First tries all 32 hex characters (16 bytes, two DES blocks). If that decrypts
                // to nothing, it retries with the first 16 characters (one 8-byte block).
                string sc = Decrypt(Encoding.ASCII.GetString(rx).Substring(0, 32));
                if (string.IsNullOrEmpty(sc))
                {
                    sc = Decrypt(Encoding.ASCII.GetString(rx).Substring(0, 16));
                }
                return sc;
            }
            return "";
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <returns></returns>
        public string Decrypt(string pToDecrypt)
        {
            try
            {
                // Converts hex text to bytes. Any failure here or during decryption, such as bad
                // padding, is caught and gives "".
                byte[] inputByteArray = StringUtils.HexToByte(pToDecrypt);
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                {
                    des.Key = Encoding.ASCII.GetBytes(Deskey);
                    des.IV = Encoding.ASCII.GetBytes(Deskey);
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(inputByteArray, 0, inputByteArray.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                    }
                    // The decrypted bytes are read as UTF-8 text.
                    string str = Encoding.UTF8.GetString(ms.ToArray());
                    ms.Close();
                    return str;
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}
