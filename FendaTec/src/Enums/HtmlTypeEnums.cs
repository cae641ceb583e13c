/*
 * Each member carries an HtmlPath attribute giving its page path: stablepos_h5 maps to "main" and
 * stablepos_subscreen to "screen".
 */
using FendaTec.Actions;

namespace FendaTec.Enums
{
    public enum HtmlTypeEnums
    {
        [HtmlPath(path = "main")]
        stablepos_h5,

        [HtmlPath(path = "screen")]
        stablepos_subscreen
    }
}
