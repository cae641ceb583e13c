/*
 * Measures how large a piece of text renders in a requested font and returns the width and height
 * that Graphics.MeasureString reports. Failures while measuring are logged and give a result with
 * IsSuccess false. A static helper converts pixel lengths to millimetres for a given dpi.
 */
using System;
using System.Drawing;
using FendaTec.Actions;
using FendaTec.Device.Controller;
using FendaTec.Entity;
using FendaTec.Utils;

namespace FendaTec.Services.Hardware
{
    /// <summary>
    /// 获取字体宽度
    /// </summary>
    [ServiceMapper(Mapper = "measureText")]
    public class GetMeasureTextService
    {
        [ServiceMethodExecuter]
        public ServiceResult Fun(object obj)
        {
            ServiceResult result = new ServiceResult();
            // Parsing sits outside the try, so malformed JSON throws to the caller instead of
            // returning a failed result.
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<GetFontSizeRequest>(obj.ToString());
            try
            {
                // The bitmap only supplies a Graphics surface for measuring; its size does not
                // limit the result.
                using (Graphics g = Graphics.FromImage(new Bitmap(100, 100)))
                {

                    var fontItem = new DriveProvider().GetFont(request.fontFamily, request.fontSize, request.fontStyle);
                    // 1000 is the layout width, so longer text wraps and adds height;
                    // GenericTypographic leaves out the padding that the default format adds.
                    var sizeF = g.MeasureString(request.content ?? "", new Font(fontItem?.FontFamily, fontItem.Size), 1000, StringFormat.GenericTypographic);
                    result.Data = new {width= sizeF.Width, height = sizeF.Height };
                    result.IsSuccess = true;
                    return result;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("getFontSize err", ex);
            }
            result.IsSuccess = false;
            return result;
        }
        public static double PixelsToMillimeters(double pixels, double dpi = 96)
        {
            // 每毫米像素数 = dpi / 25.4，再用像素值除以它得到 mm 值
            double inches = dpi / 25.4d;
            // Example: 96 pixels at 96 dpi gives 96 / (96 / 25.4) = 25.4 mm.
            return pixels / inches;
        }
    }
}
