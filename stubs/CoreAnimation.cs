// Stand-in for iOS Core Animation: layers keep the values the project sets and render nothing.
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace CoreAnimation
{
    public class CALayer : NSObject
    {
        readonly List<CALayer> sublayers = new List<CALayer>();

        public CGRect Frame { get; set; }
        public bool MasksToBounds { get; set; }
        public nfloat CornerRadius { get; set; }
        public nfloat BorderWidth { get; set; }
        public CGColor BorderColor { get; set; }
        public CALayer Mask { get; set; }
        public CALayer[] Sublayers => sublayers.ToArray();

        public void AddSublayer(CALayer layer) => sublayers.Add(layer);
    }

    public class CAShapeLayer : CALayer
    {
        public CGPath Path { get; set; }
    }
}
