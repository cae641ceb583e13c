/*
 * Resolves price-tag JSON for a Bluetooth price printer through a brand- and type-specific
 * ILabelModelReslover. The class name is built as "FendaTec.Device." plus brand plus the
 * DeviceEnums name of devicetype plus "ResloverBar", and that class is registered transient and
 * resolved from a short-lived container.
 */
using log4net;
using Newtonsoft.Json;
using System;
using FendaTec.Core.Container;
using FendaTec.Models;

namespace FendaTec.Device
{
    /// <summary>
    /// 蓝牙价签机解析器
    /// </summary>
    class BluetoothPricePrinterResolver : ModelResolver
    {
        public override Object Resolver(string json)
        {
            var entity = JsonConvert.DeserializeObject<LabelTemplate>(json);
            // A non-numeric devicetype makes int.Parse throw; an undefined number keeps its digits
            // in place of a member name.
            var devicetype = Enum.ToObject(typeof(FendaTec.Enums.DeviceEnums), int.Parse(this.device.devicetype));
            Type type = Type.GetType("FendaTec.Device." + device.brand + devicetype.ToString() + "ResloverBar");//获取类型

            //注入当前的标签解析类(不同的品牌不同的规格不同的解析器)
            using (ContainerFac container = new ContainerFac().Register(typeof(ILabelModelReslover), type, Lifetime.Transient))
            {
                var labelModelReslover = container.GetService<ILabelModelReslover>();

                // The conversion runs inside the using, so the resolver is used before its
                // container is disposed.
                return labelModelReslover.Reslover(entity);
            }
        }
    }
}
