/*
 * Turns SVG markup from a binding into a WPF DrawingGroup by way of temporary files. The markup is
 * written to disk, SharpVectors converts it to XAML, one BitmapImage element is stripped from that
 * XAML, and XamlReader loads the result. Any exception during conversion or loading returns the
 * drawing held in the badimage resource instead. The conversion is one-way.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Windows.Media.Effects;
using SharpVectors.Renderers;
using SharpVectors.Renderers.Wpf;
using SharpVectors.Converters;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using DesktopWebUiV2.Properties;
using System.Windows.Interactivity;

namespace DesktopWebUiV2.Converters
{
    public class StringToSvgFile : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string svgContent = (string)value;
            

            WpfDrawingSettings settings = new WpfDrawingSettings();
            settings.TextAsGeometry = true;
            settings.IncludeRuntime = false;

            FileSvgConverter svg = new FileSvgConverter(settings);
            // Every call writes to the same img1.svg in the temp folder, so each conversion
            // overwrites the previous one's files; this write sits outside the try, so its
            // failures do not fall back to the bad image.
            string file = this.createSVGFile(svgContent);

            try
            {
                svg.Convert(file);
                // The unescaped dot matches any character, so a temp path ending in img1.svg
                // becomes the same path ending in img1.xaml, and the converted XAML is read from
                // there.
                file = Regex.Replace(file, @".svg", ".xaml");
                RemoveBadXaml(file);
                using (XmlTextReader reader = new XmlTextReader(file))
                {
                    return (DrawingGroup)XamlReader.Load(reader);
                }
            }
            catch (Exception)
            {
                Stream s = GenerateStreamFromString(Resources.badimage);
                return (DrawingGroup)XamlReader.Load(new XmlTextReader(s));
            }

            
        }

        private string createSVGFile(string contents) {
            string fileName = Path.GetTempPath() + "img1.svg";
            File.WriteAllText(fileName, contents);
            return fileName;
        }

        private void RemoveBadXaml(string file)
        {
            string xamlFile = File.ReadAllText(file);
            // Only this exact text, with these attributes and spacing, is removed.
            xamlFile = xamlFile.Replace(@"<BitmapImage CreateOptions=""PreservePixelFormat"" />", @"");

            File.WriteAllText(file, xamlFile);
        }

        private Stream GenerateStreamFromString(string s)
        {
            // The writer is flushed but not disposed, since disposing it would close the stream,
            // and the position is reset to 0 so the reader starts at the first character.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
