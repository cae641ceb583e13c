/*
 * Raster printing for a printer that keeps LPTDEFAULT's text handling but replaces PrintPic. The
 * bytes match DEFAULT.PrintPic band by band, including line spacing 0 and the ESC * 33 header,
 * except that no line feed follows each band. The bands therefore go out back to back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Device.PrintDll.TicketPrinter
{
    /// <summary>
    /// 37 - 智企Zq-101s pr
    /// </summary>
    public class NORVONEX : LPTDEFAULT
    {
        public override byte[] PrintPic(Bitmap bmp)
        {
            List<Byte> Data = new List<Byte>();

            Byte[] xl = new Byte[] { 0x1B, 0x33, 0x00 };//行间距设置为0 
            Data.AddRange(xl);

            xl[0] = 0x00; xl[1] = 0x00; xl[2] = 0x00;//缓冲变量
            Byte[] hd = new Byte[] { 0x1B, 0x2A, 0x00, 0x00, 0x00 };

            hd[2] = 33;
            hd[3] = (Byte)(bmp.Width % 256);//打印点矩阵数是8的倍数,取模计算
            hd[4] = (Byte)(bmp.Width / 256);//取整计算

            //算法是是密点为1,后转换为16进制字符  

            var minavga = GetAvgcolor(bmp);
            // The band count is still height / 24 + 1, so a height that is a multiple of 24 adds
            // one blank band.
            for (int j = 0; j < bmp.Height / 24 + 1; j++) //行数  
            {
                Data.AddRange(hd); //添加打印图片指令  
                for (int i = 0; i < bmp.Width; i++)     //列数  
                {
                    for (int k = 0; k < 24; k++)   //一列的数据  
                    {
                        if ((j * 24 + k) < bmp.Height)//小于图片的高  
                        {
                            var mycolor = bmp.GetPixel(i, j * 24 + k);//获得图片的颜色  
                                                                      //计算像素的灰度值，利用平均值法求得256级灰度值： Gray=（R+G+B）/3  
                            if (((int)((0.299 * mycolor.R) + (0.587 * mycolor.G) + (0.114 * mycolor.B)) / 3 & 0xff) < minavga)
                            {
                                xl[k / 8] += (Byte)(0x80 >> (k % 8));//点阵从高位到低位  
                            }
                        }
                    }
                    Data.AddRange(xl);  //添加一列的数据  
                    // Cleared after every column, because the bits are added with +=.
                    xl[0] = 0; xl[1] = 0; xl[2] = 0;
                }
            }
            return Data.ToArray();//将List转成实际的数组并返回  
        }
    }
}
