/*
 * Lowercase codes for eleven device kinds, ordinals 0 to 10; DeviceConfignameEnums lists Chinese
 * names in the same order, so device_kds and 叫号大屏 share ordinal 7.
 */
namespace FendaTec.Enums
{
    public enum DeviceConfigcodeEnums
    {
        device_ticket_printer,
        device_label_printer,
        device_label_price_printer,
        device_electronic_weigher,
        device_barcode_weigher,
        device_guest_show,
        device_cashbox,
        device_kds,
        device_triplicate_printer,
        device_car_camera,
        device_iccard
    }
}
