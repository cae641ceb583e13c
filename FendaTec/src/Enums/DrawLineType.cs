/*
 * Bit flags for which box edges to draw; they combine, for example Left | Top equals 5.
 */
using System;

namespace FendaTec.Enums
{
    [Flags]
   public enum DrawLineType
    {
        Left=0x0001,
        Right=0x0002,
        Top=0x0004,
        Bottom=0x0008
    }
}
