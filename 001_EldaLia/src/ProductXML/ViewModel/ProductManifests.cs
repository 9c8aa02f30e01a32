/*
 * Loads a product manifest XML from a zip entry, a byte array or a file path into a
 * ProductManifests object. The result holds the product families and the file version. All three
 * loaders share one parser, which walks the XML and reacts only to Family and FileVersion start
 * elements. Null or empty input, or any exception while reading, gives null after the error is
 * logged. GetDescription then looks up a family's description by name.
 */
namespace EldaLia.ProductXML.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Xml;

    using Ionic.Zip;

    using NLog;

    using Utility;

    public class ProductManifests
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filled in document order; families with duplicate names are all kept.
        /// </summary>
        public ObservableCollection<ProductManifest> ProductFamiliesFromXML { get; }
            = new ObservableCollection<ProductManifest>();

        /// <summary>
        /// Stays null when the XML has no FileVersion element.
        /// </summary>
        public Version FileVersion { get; private set; }

        /// <summary>
        /// Returns null both for a null entry and for any extract or parse failure. The caller
        /// cannot tell these cases apart.
        /// </summary>
        public static ProductManifests ReadXMLFile(ZipEntry zipEntry)
        {
            if (zipEntry == null)
            {
                return null;
            }

            try
            {
                using (MemoryStream memoryStreamImage = new MemoryStream())
                {
                    zipEntry.Extract(memoryStreamImage);
                    // Extract leaves the stream positioned at its end, so it is rewound before the
                    // reader starts.
                    memoryStreamImage.Position = 0;

                    using (XmlReader reader = XmlReader.Create(memoryStreamImage, null))
                    {
                        return ReadFromProductXml(reader);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Unable to read product xml from {zipEntry}");
                return null;
            }
        }

        public static ProductManifests ReadXMLFile(byte[] xmlData)
        {
            if (xmlData == null)
            {
                return null;
            }

            try
            {
                using (MemoryStream memoryStreamImage = new MemoryStream(xmlData))
                {
                    using (XmlReader reader = XmlReader.Create(memoryStreamImage, null))
                    {
                        return ReadFromProductXml(reader);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Unable to read product xml from {xmlData}");
                return null;
            }
        }

        public static ProductManifests ReadXMLFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    return ReadFromProductXml(reader);
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, $"Unable to read product xml from {fileName}");
                return null;
            }
        }

        /// <summary>
        /// Reads every node at any depth. A start element named Family adds one manifest; one named
        /// FileVersion sets the version; all other elements are ignored.
        /// </summary>
        private static ProductManifests ReadFromProductXml(XmlReader reader)
        {
            ProductManifests retVal = new ProductManifests();

            while (reader.Read())
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Family":
                            {
                                string familyName = reader["Name"];
                                string description = reader["Description"];
                                string extension = reader["Extension"];

                                // The product type is parsed case-insensitively from the Name
                                // attribute. A missing or unmatched name falls back to the enum's
                                // default value.
                                ProductManifest newProduct = new ProductManifest(
                                    familyName,
                                    description,
                                    extension,
                                    Enum.TryParse(familyName, true, out Constants.ProductType enumResult)
                                        ? enumResult
                                        : default(Constants.ProductType));

                                retVal.ProductFamiliesFromXML.Add(newProduct);

                                break;
                            }

                        case "FileVersion":
                            {
                                // A later FileVersion replaces an earlier one. A missing or
                                // malformed Version attribute, such as "1", makes the Version
                                // constructor throw. That exception escapes to ReadXMLFile, which
                                // drops all parsed data and returns null.
                                retVal.FileVersion = new Version(reader["Version"]);

                                break;
                            }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Linear scan with an exact, case-sensitive name comparison, returning the first match's
        /// description. Returns an empty string when no family matches.
        /// </summary>
        public string GetDescription(string name)
        {
            foreach (ProductManifest product in this.ProductFamiliesFromXML)
            {
                if (product.Name == name)
                {
                    return product.Description;
                }
            }

            return string.Empty;
        }
    }
}
