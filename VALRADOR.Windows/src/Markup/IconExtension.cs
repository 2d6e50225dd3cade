using System;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows;

namespace VALRADOR.Windows.Markup {
  /// <summary>XAML markup extension for importing a specific size from an icon file.</summary>
  /// <remarks>Usage:
  ///   <Button.Icon><Image Source="{Icon /foo/Bar.ico, Size=16}"></Button.Icon>
  /// The source is resolved as a pack://application URI.
  /// </remarks>
  public class IconExtension : MarkupExtension {
    public IconExtension(string source, int size)  {
      this.Source = source;
      this.Size = size;
    }

    public IconExtension() { }
    private string source;

    public string Source {
      get { return this.source; }
      set
      {
        // The pack prefix is prepended on every set, so the value must be an application path
        // starting with '/'. The getter returns the full URI, and assigning it back would prefix
        // it twice.
        this.source = "pack://application:,,," + value;  // for this to work, Icon *must* be an App.xaml resource.  Hmm.
      }
    }

    public int Size { get; set; }

    public override object ProvideValue(IServiceProvider serviceProvider) {
      // A Source that was never set leaves the field null, and the Uri constructor throws.
      var decoder = BitmapDecoder.Create(new Uri(this.Source),
                                         BitmapCreateOptions.DelayCreation,
                                         BitmapCacheOption.Default);

      // An exact width match wins.
      var frame = decoder.Frames.FirstOrDefault(f => f.Width == this.Size);
      if (frame == null) {
        //if there is no icon of the specified size, get the next
        //larger size, or the smallest one if none is larger
        frame = decoder.Frames
          .OrderBy(f => f.Width)
          .FirstOrDefault(f => f.Width > this.Size) ?? decoder.Frames.OrderBy(f => f.Width).First();
      }
      return frame;

    }

  }
}
