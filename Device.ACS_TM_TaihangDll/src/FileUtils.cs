/*
 * Builds the PLU text file for the native download. Each commodity becomes one line of 18
 * comma-separated fields ending in CR LF, encoded with the system default code page. All lines are
 * appended to the target file in a single write. Items that throw while being formatted, such as
 * those with an unparsable plu, are collected and passed to the fail callback after the write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Diagnostics;

namespace Device.ACS_TM_TaihangDll
{
	class FileUtils
	{
		byte[] newLine = new byte[] { 13, 10 };

		public void AddData(List<CommodityEntity> list, string barcodestyle, string departid, string filePath, CancellationToken token, Action<object> failac = null)
		{
			List<byte> by = new List<byte>();

			List<object> fail = new List<object>();

			Int32 len = 5;

			// The single digit after the leading W sets the barcode length, so "W500E520C100"
			// gives 5; with no match the length stays 5.
			Regex reg = new Regex(@"^W(?<len>\d{1}?)");
			var m = reg.Match(barcodestyle);
			if (m.Success)
			{
				String strlen = m.Groups["len"].Value;
				if (!Int32.TryParse(strlen, out len))
					len = 5;
			}
			// The enum value as text, so "W500E520N530C100" gives "11"; a name outside the enum
			// throws here.
			string barID = ((int)Enum.Parse(typeof(BarcodeStyleEnums), barcodestyle)).ToString();
			list.ForEach(i =>
			{
				token.ThrowIfCancellationRequested();

				try
				{
					int pluIndex = int.Parse(i.plu);
					// Out-of-range PLUs are skipped silently and are not reported as failures.
					if (pluIndex > 999999 || pluIndex < 0)
						return;
					StringBuilder sb = new StringBuilder();
					sb.Append(i.plu);//0:plu
					sb.Append(",");
					// With department "24" and barcode "123", this writes "2400123".
					sb.Append(departid + i.barcode.StringFormat(len));//1:barcode
					sb.Append(",");
					sb.Append(i.commodityName);//2:name
					sb.Append(",");
					sb.Append(i.price);//3:price
					sb.Append(",");
					sb.Append("0");//4:合并价
					sb.Append(",");
					sb.Append("0");//5:特价
					sb.Append(",");
					sb.Append(i.indate);//6:保存有效期
					sb.Append(",");
					sb.Append(i.type);//7:销售类型
					sb.Append(",");
					sb.Append(i.tare);//8:皮重
					sb.Append(",");
					sb.Append("0");//9:第几个扫描出来的商品 0：默认
					sb.Append(",");
					sb.Append("0");//10:第几个扫描出来的保存有效期 0：默认
					sb.Append(",");
					sb.Append("0");//11:两个二维码使用标志： 0默认
					sb.Append(",");
					sb.Append("0");//12:第二个键值
					sb.Append(",");
					sb.Append("0");//13:第二个键码
					sb.Append(",");
					sb.Append(barID);//14:条码格式
					sb.Append(",");
					sb.Append("0"); //15:允许价格改变标志 
					sb.Append(",");
					sb.Append("0");//16:称重机状态0：默认，1：霍装
					sb.Append(",");
					sb.Append("0"); //17:备用
					by.AddRange(Encoding.Default.GetBytes(sb.ToString()));
					by.AddRange(newLine);
				}
				catch (Exception ex)
				{
					Trace.TraceError("AddData err", ex);
					fail.Add(i);
				}
			});
			try
			{
				// Append mode adds to any existing file; an I/O error propagates before the fail
				// callback runs.
				using (FileStream fs = new FileStream(filePath, FileMode.Append))
				{
					fs.Write(by.ToArray(), 0, by.Count());
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			if (failac != null)
			failac(fail);
		}
	}
}
