/*
 * Turns a Header model's size into font settings for the view. Both properties read Source.Size on
 * every access and raise no change notifications.
 */
using System.Windows;
using PrineFen.Plugins.Common.MeasurementsBrowser.Model;

namespace PrineFen.Plugins.Common.MeasurementsBrowser
{
    public class HeaderViewModel
    {
        public HeaderViewModel(Header header)
        {
            Source = header;
        }

        public Header Source { get; private set; }

        public double FontSize
        {
            get
            {
                // Min gives 12, Middle 14 and Max 16. Any other value falls back to 12.
                switch (Source.Size)
                {
                    case EHeaderSize.Middle:
                        return 14;
                    case EHeaderSize.Min:
                        return 12;
                    case EHeaderSize.Max:
                        return 16;
                    default:
                        return 12;
                }
            }
        }

        public FontWeight FontWeight
        {
            get
            {
                // Only Max is bold. Every other size, including unknown values, gets normal
                // weight.
                switch (Source.Size)
                {
                    case EHeaderSize.Middle:
                        return FontWeights.Normal;
                    case EHeaderSize.Min:
                        return FontWeights.Normal;
                    case EHeaderSize.Max:
                        return FontWeights.Bold;
                    default:
                        return FontWeights.Normal;
                }
            }
        }
    }
}
