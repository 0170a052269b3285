// Stand-in for SharpVectors' SVG-to-XAML converter (not served by any registry here): there is
// no SVG renderer, so every conversion fails plainly and the caller shows its bad-image drawing.
using System;

namespace SharpVectors.Renderers
{
}

namespace SharpVectors.Renderers.Wpf
{
    public class WpfDrawingSettings
    {
        public bool TextAsGeometry { get; set; }
        public bool IncludeRuntime { get; set; }
    }
}

namespace SharpVectors.Converters
{
    public class FileSvgConverter
    {
        public FileSvgConverter(SharpVectors.Renderers.Wpf.WpfDrawingSettings settings)
        {
        }

        public bool Convert(string svgFileName)
        {
            throw new NotSupportedException("No SVG renderer is available to convert " + svgFileName);
        }
    }
}
