using System.Text;
using ZXing.Common;

namespace ZXing.Datamatrix.Encoder
{
   /// <summary>
   /// Has no access modifier, so it is internal to this assembly. EncodingMode tells the encodation
   /// modes apart.
   /// </summary>
   interface Encoder
   {

      int EncodingMode { get; }

      /// <summary> 
      /// Encodes the current context.
      /// </summary>
      /// <param name="context">current encoding context</param>
      void encode(EncoderContext context);
   }
}
