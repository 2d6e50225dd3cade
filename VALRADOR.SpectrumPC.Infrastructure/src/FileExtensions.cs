/*
 * Defines the file extensions the application recognizes and groups them into lazily built
 * collections. These collections feed the file-dialog filter strings and GetSiteDataType. Each
 * collection is created on first access, and the same instance is returned afterwards, so the
 * filters and the type lookup read the same lists.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Infrastructure
{
    public static class FileExtensions
    {
        public const string PowerDetectorLogFileExtension = ".pwrlog";
        public const string TraceFileXmlExtension = ".tracex";
        public const string TraceFileO2Peak = ".peak";
        public const string TraceFileO2Average = ".avg";
       
        public const string SignalFileXmlExtension = ".sigx";
        public const string SignalFileCsvExtension = ".signals";
        public const string AudioFileExtension = ".wav";
        
        public const string HtmlFileExtension = ".html";
        public const string HtmFileExtension = ".htm";
        
        public const string JpgExtension = ".jpg";
        public const string JpegExtension = ".jpeg";
        public const string BmpExtension = ".bmp";
        public const string PngExtension = ".png";

        public const string SiteProjectExtension = ".site";
        

        /// <summary>
        /// Null until the first read. The collection wraps an array, so entries can be replaced but
        /// none can be added or removed, and a replaced entry changes every later filter and
        /// lookup.
        /// </summary>
        private static Collection<string> traceExtensions;
        public static Collection<string> TraceExtensions
        {
            get
            {
                if (FileExtensions.traceExtensions == null)
                {
                    traceExtensions = new Collection<string>(new[] { TraceFileXmlExtension,TraceFileO2Peak,TraceFileO2Average });
                }

                return FileExtensions.traceExtensions;
            }
       }

        /// <summary>
        /// Builds a dialog filter in the description|patterns form, here
        /// "Traces|*.tracex;*.peak;*.avg".
        /// </summary>
        public static string TraceFilter
        {
            get
            {
                return "Traces|" + string.Join(";", TraceExtensions.Select(x => "*" + x));
            }
        }

        private static Collection<string> imageExtensions;
        public static Collection<string> ImageExtensions
        {
            get
            {
                if (FileExtensions.imageExtensions == null)
                {
                    imageExtensions = new Collection<string>(new[] { JpgExtension, JpegExtension, BmpExtension, PngExtension });
                }

                return FileExtensions.imageExtensions;
            }
        }


        private static Collection<string> signalExtensions;
        public static Collection<string> SignalFileExtensions
        {
            get
            {
                if (FileExtensions.signalExtensions == null)
                {
                    signalExtensions = new Collection<string>(new[] { SignalFileCsvExtension, SignalFileXmlExtension });
                }

                return FileExtensions.signalExtensions;
            }
        }


        private static Collection<string> audioFileExtensions;
        public static Collection<string> AudioFileExtensions
        {
            get
            {
                if (FileExtensions.audioFileExtensions == null)
                {
                    audioFileExtensions = new Collection<string>(new[] { AudioFileExtension });
                }

                return FileExtensions.audioFileExtensions;
            }
        }


        /// <summary>
        /// Gives "Images|*.jpg;*.jpeg;*.bmp;*.png" in the same form.
        /// </summary>
        public static string ImageFilter
        {
            get
            {
                return "Images|" + string.Join(";", ImageExtensions.Select(x => "*" + x));
            }
        }

        /// <summary>
        /// Lists are tried in the order trace, image, audio, signal. A name with no extension, or
        /// with one such as .site or .pwrlog that is in none of these lists, yields None.
        /// </summary>
        public static SiteDataType GetSiteDataType(string filename)
        {
            // Returns the last dot segment with its dot, compared below without regard to case, so
            // "scan.TRACEX" maps to Trace. A null name gives null, which matches nothing.
            var ext = Path.GetExtension(filename);

            if (TraceExtensions.Any(x => x.Equals(ext, System.StringComparison.OrdinalIgnoreCase)))
            {
                return SiteDataType.Trace;
            }

            if (ImageExtensions.Any(x => x.Equals(ext, System.StringComparison.OrdinalIgnoreCase)))
            {
                return SiteDataType.Image;
            }

            if (AudioFileExtensions.Any(x => x.Equals(ext, System.StringComparison.OrdinalIgnoreCase)))
            {
                return SiteDataType.Audio;
            }

            if (SignalFileExtensions.Any(x => x.Equals(ext, System.StringComparison.OrdinalIgnoreCase)))
            {
                return SiteDataType.Signal;
            }
            return SiteDataType.None;
        }



        /// <summary>
        /// Built lazily like the other collections, but GetSiteDataType does not consult it.
        /// </summary>
        private static Collection<string> powerDetectorLogFileExtensions;
        public static Collection<string> PowerDetectorLogFileExtensions
        {
            get
            {
                if (FileExtensions.powerDetectorLogFileExtensions == null)
                {
                    powerDetectorLogFileExtensions = new Collection<string>(new[] { PowerDetectorLogFileExtension });
                }

                return FileExtensions.powerDetectorLogFileExtensions;
            }
        }
    }
}
