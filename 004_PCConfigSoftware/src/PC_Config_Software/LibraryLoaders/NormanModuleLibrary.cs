/*
 * Loads the module catalogue from Resources/norman_module_library.xml under the application's base
 * directory the first time any member of NormanModuleLibrary is used, and keeps it in a static
 * list. Each module element becomes a NormanModuleLibraryNode: its attributes are copied, its icon
 * and large image are registered in ImageLibrary, and each output child is parsed by
 * GenericLibraryOutput.LoadFromXML. The lookup methods scan that list by model string and return
 * the first match.
 */
using PC_Config_Software.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;

using static PC_Config_Software.Utility.ErrorHandler;

namespace PC_Config_Software.LibraryLoaders
{
    public static class NormanModuleLibrary
    {
        /// <summary>
        /// Filled only by ReadLibrary; the property has no setter, but the list itself can still be
        /// changed.
        /// </summary>
        public static List<NormanModuleLibraryNode> Library { get; }

        /// <summary>
        /// The list must exist before ReadLibrary runs, because ReadLibrary adds to it.
        /// </summary>
        static NormanModuleLibrary()
        {
            Library = new List<NormanModuleLibraryNode>();
            ReadLibrary();
        }

        /// <summary>
        /// Returns -1 both when no model matches and when the matching module had no icon loaded,
        /// since nodes start at -1. The string compare is case-sensitive, and when models are
        /// duplicated, the earliest module in the file wins.
        /// </summary>
        public static int GetImageIndex16(string value)
        {
            foreach (NormanModuleLibraryNode node in Library)
            {
                if (node.Model.Equals(value))
                {
                    return node.ImageIndex16;
                }
            }
            return -1;
        }

        public static int GetImageIndex256(string value)
        {
            foreach (NormanModuleLibraryNode node in Library)
            {
                if (node.Model.Equals(value))
                {
                    return node.ImageIndex256;
                }
            }
            return -1;
        }
        public static NormanModuleLibraryNode GetNodeByModelId(string value)
        {
            foreach (NormanModuleLibraryNode node in Library)
            {
                if (node.Model.Equals(value))
                {
                    return node;
                }
            }
            return null;
        }

        private static void ReadLibrary()
        {
            // One try covers the whole file, so an error in any module ends loading: modules added
            // before it are kept and the rest are dropped.
            try
            {
                XmlDocument libraryXml = new XmlDocument();
                libraryXml.Load(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    "Resources", "norman_module_library.xml"));
                foreach (XmlNode moduleNode in libraryXml.SelectNodes
                    ("/hardware_library/module"))
                {
                    NormanModuleLibraryNode node
                        = new NormanModuleLibraryNode();
                    if (moduleNode.Attributes["daliloops"] != null)
                    {
                        // Convert.ToByte throws for text that is not a number from 0 to 255, and
                        // that ends loading through the catch below.
                        node.DaliLoops
                            = Convert.ToByte(moduleNode.Attributes["daliloops"].Value);
                    }
                    if (moduleNode.Attributes["model"] != null)
                    {
                        node.Model = moduleNode.Attributes["model"].Value;
                    }
                    if (moduleNode.Attributes["manufacturername"] != null)
                    {
                        node.Manufacturer = moduleNode.Attributes["manufacturername"].Value;
                    }
                    if (moduleNode.Attributes["productid"] != null)
                    {
                        node.ProductId = moduleNode.Attributes["productid"].Value;
                    }
                    if (moduleNode.Attributes["name"] != null)
                    {
                        node.Name = moduleNode.Attributes["name"].Value;
                    }
                    if (moduleNode.Attributes["icon"] != null)
                    {
                        //Load icon image
                        string iconFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        "Resources", moduleNode.Attributes["icon"].Value);
                        // A missing image file is skipped without a message, leaving the index at
                        // -1.
                        if (File.Exists(iconFile))
                        {
                            node.ImageIndex16 = ImageLibrary.SetImage16(System.Drawing.Image.FromFile(iconFile));
                        }
                    }
                    if (moduleNode.Attributes["image"] != null)
                    {
                        //Load large icon image
                        string iconFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        "Resources", moduleNode.Attributes["image"].Value);
                        if (File.Exists(iconFile))
                        {
                            node.ImageIndex256 = ImageLibrary.SetImage256(System.Drawing.Image.FromFile(iconFile));
                        }
                    }
                    foreach (XmlNode outputNode in moduleNode.SelectNodes("./output"))
                    {
                        GenericLibraryOutput output = new GenericLibraryOutput();
                        output.LoadFromXML(outputNode);
                        node.Outputs.Add(output);
                    }
                    // A module is added only after all its attributes and outputs are parsed, so a
                    // failure never leaves a half-built entry in the list.
                    Library.Add(node);
                }
            }
            catch (Exception exp)
            {
                // The error is logged rather than rethrown, so the static constructor completes
                // and Library may be partly filled or empty.
                ErrorMessage("Error loading device library.",
                    ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name,
                    exp, TraceEventType.Error);
            }
        }
    }
    public class NormanModuleLibraryNode
    {
        public NormanModuleLibraryNode()
        {
            Outputs = new List<GenericLibraryOutput>();
        }
        /// <summary>
        /// -1 marks that no image was registered, matching the not-found value of the lookup
        /// methods.
        /// </summary>
        public int ImageIndex16 { get; set; } = -1;
        public int ImageIndex256 { get; set; } = -1;
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string ProductId { get; set; }
        public string Name { get; set; }
        public byte DaliLoops { get; set; }
        /// <summary>
        /// Created in the constructor and never replaced; ReadLibrary appends parsed outputs in
        /// file order.
        /// </summary>
        public List<GenericLibraryOutput> Outputs { get; }
    }
}
