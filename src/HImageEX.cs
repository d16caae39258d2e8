using HalconDotNet;

namespace Kintai
{
    /// <summary>An image that a tool takes from a link.</summary>
    public class HImageEX : HImage
    {
        HImageEX(HImage image) : base(image) { }

        /// <summary>Null when there is no image.</summary>
        public static HImageEX Instance(HObject obj) => obj == null ? null : new HImageEX((HImage)obj);
    }
}
