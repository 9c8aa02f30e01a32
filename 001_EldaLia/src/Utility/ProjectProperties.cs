/*
 * Holds the updater's shared constants, enums and path rules, plus small helpers for async file
 * writes, version filtering and a sorted-list WPF converter. Paths are built from the
 * FirmwareDirectory setting as FirmwareDirectory\(ZENROTRO UPDATE FILES)\channel\family\product,
 * and ProductFileName names the files inside them. FilterByVersion reads the FilesToDownload
 * setting on each call, so its result follows that setting.
 */
using EldaLia.Properties;
using EldaLia.ProductXML;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Core.Security;
using System.Text;
using FrescoUI.Utility;
using MoreLinq;

namespace EldaLia.Utility
{
    public static class Constants
    {
        public static readonly string ReadmeFileName = Path.Combine(Environment.CurrentDirectory, @"Changes.txt");
        public static readonly ushort DefaultEthernetPort = 61680;
        /// <summary>
        /// Retry limit used by the firmware transfer loops.
        /// </summary>
        public static readonly ushort NumberOfTransferTries = 3;

        public static readonly string FirstWorkingEthernetVybrid = "200.30"; // first working Ethernet from the ground up.
        public static readonly string CurrentVersion = "Current Version";
        public static readonly string MajorVersions = "Major Versions";
        public static readonly string AllAvailable = "All Available";
        /// <summary>
        /// new Version() is 0.0; it serves as the fallback when a version can't be parsed.
        /// </summary>
        public static Version ZeroVersion { get; } = new Version();
        //Major.Minor Version (Revision and Build don't matter)
        public static Version MinStudioDmxVersion { get; } = new Version(2, 4);

        public static Version MinFrescoDmxVersion { get; } = new Version(999, 999, 999);
        public const string DirectoryHeader = @"(ZENROTRO UPDATE FILES)";
        [TypeConverter(typeof(FrescoUI.Utility.EnumDescriptionTypeConverter))]
        public enum ProductType
        {
            [Description("Unknown Type")] Invalid = 0,
            [Description("Fresco FR10")] FR10,
            [Description("Fresco FR12")] FR12,
            [Description("LMP")] LMP,
            [Description("Button Station")] RB,
            [Description("AVI")] AVI,
            [Description("Fresco Studio")] FrescoStudio,
            [Description("dalriRio Library")] FrescoDalriRio,
            [Description("DMX Library")] FrescoDMX,
        }
        public enum UpdateStatus
        {
            DoNotUpdate = 0,
            Update,
            Updating,
            Updated,
            Failed,
            Canceled
        }

        public const string RetrySetPassphrase = "RetrySetPassphrase";
        public const string TrySetPassphrase = "TrySetPassphrase";
        public const string TrySetPassphraseToken = "TrySetPassphraseToken";
        public const string TrySetPassphraseResultToken = "TrySetPassphraseResultToken";
        public const string ProductXmlFileName = "products.xml";
        public static string LocalXmlProductFilePath => Path.Combine("lib/", ProductXmlFileName);
        public const string ProductManifestXml = "FrescoUpdaterXml";
        public const string DefaultUpdateChannel = "Stable";


        /// <summary>
        /// The cache file location is derived from the parent folder of FirmwareDirectory.
        /// </summary>
        public static string CacheFilePath => SecurityModule.CacheFilePath(Path.GetDirectoryName(Properties.Settings.Default.FirmwareDirectory));

        public static Version NewFwFileListVer => new Version(107, 12);

        /// <summary>
        /// Product Directory Archive Schema This is out of the users interaction with blanket framework updated by developers
        /// Super/Parent Dirctory(ZENROTRO UPDATE FILES)
        /// -----------------------------Channel Dir ("Stable","Integration", ect)
        /// ------------------------------Product Family Dir("FR10_FR12_LMP"
        /// ------------------------------Another Family Dir("??"
        /// ---------------------------------------------------Prod1 Dir(Fresco FR10)
        /// ---------------------------------------------------Prod2 Dir(RB)
        /// </summary>
        public static string ArchiveDirectoryPath => Path.Combine(Properties.Settings.Default.FirmwareDirectory, DirectoryHeader);
        /// <summary>
        /// Layout is &lt;FirmwareDirectory&gt;\(ZENROTRO UPDATE
        /// FILES)\&lt;channel&gt;\&lt;family&gt;\&lt;product&gt;.
        /// </summary>
        public static string ProductFilePath(string channel, string family, string product) => Path.Combine(ArchiveDirectoryPath, channel, family, product);
        public static string ProductFilePath(LocalFirmware.ViewModel.ProductViewModel productViewModel) => ProductFilePath(productViewModel.ChannelName, productViewModel.ProductFamily, productViewModel.Name);
        /// <summary>
        /// The Stable channel (matched in any case) puts a V before the revision, and any other
        /// channel puts an X. For example, Name "FR10", revision "1.2" and Extension "s19" give
        /// FR10V1.2.s19 on Stable and FR10X1.2.s19 elsewhere.
        /// </summary>
        public static string ProductFileName(string channel, ProductManifest product, string revision)
        {
            return channel.Equals(DefaultUpdateChannel, StringComparison.InvariantCultureIgnoreCase) ? string.Format(product.Name + @"V{0}.{1}", revision, product.Extension)
                    : string.Format(product.Name + @"X{0}.{1}", revision, product.Extension);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The 4 KB buffer and the async flag request
        /// asynchronous I/O, and FileShare.None blocks other access until the stream is disposed.
        /// </summary>
        public static async Task WriteAllBytesAsync(string filePath, byte[] text)
        {
            using (var sourceStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 0x1000, true))
            {
                await sourceStream.WriteAsync(text, 0, text.Length).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte order mark.
        /// </summary>
        public static async Task WriteAllTextAsync(string filePath, string text) => await WriteAllBytesAsync(filePath, Encoding.Unicode.GetBytes(text));

        /// <summary>
        /// All Available returns the input untouched. Major Versions keeps the highest version in
        /// each Major.Minor group (Major.Minor.Build for Fresco Studio). Any other setting keeps
        /// only the overall highest. MoreLinq's MaxBy keeps every element tied at the highest
        /// version.
        /// </summary>
        public static IEnumerable<T> FilterByVersion<T>(IEnumerable<T> ts, ProductType productType, Func<T, Version> versionSelector)
        {
            if (Properties.Settings.Default.FilesToDownload == AllAvailable)
            {
                return ts;
            }
            if (Properties.Settings.Default.FilesToDownload == MajorVersions)
            {
                if (productType == ProductType.FrescoStudio)
                {
                    return ts
                        .Select(t => (t, versionSelector(t)))
                        .GroupBy(s => (s.Item2.Major, s.Item2.Minor, s.Item2.Build))
                        .SelectMany(c => c.MaxBy(x => x.Item2), (c, s) => s.t);
                }

                // For example, versions 1.2.3, 1.2.5 and 1.3.0 form groups (1,2) and (1,3),
                // returning 1.2.5 and 1.3.0.
                return ts
                    .Select(t => (t, versionSelector(t)))
                    .GroupBy(s => (s.Item2.Major, s.Item2.Minor))
                    .SelectMany(c => c.MaxBy(x => x.Item2), (c, s) => s.t);
            }

            return ts.MaxBy(versionSelector);
        }
    }
    #region NEW_UTILITY_CLASSES
    /// <summary>
    /// Wraps the bound IList in a ListCollectionView sorted ascending by the property named in the
    /// converter parameter. value must be an IList and parameter must be non-null; ConvertBack
    /// returns null.
    /// </summary>
    public class SortedListConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Data.ListCollectionView lcv = new System.Windows.Data.ListCollectionView((System.Collections.IList)value);
            SortDescription sd = new SortDescription(parameter.ToString(), ListSortDirection.Ascending);
            lcv.SortDescriptions.Add(sd);
            return lcv;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
    #endregion

}
