using System.Xml.Serialization;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Root of the agent catalog XML (SupportAssistAgentCatalog.xml).
    /// </summary>
    public class TorritixSoftware
    {
        public TorritixSoftwareBundle Bundle { get; set; }
    }

    public class TorritixSoftwareBundle
    {
        [XmlArrayItem("Product")]
        public SoftwareBundleProduct[] ConsumerProducts { get; set; }

        [XmlArrayItem("Product")]
        public SoftwareBundleProduct[] CommercialProducts { get; set; }
    }

    public class SoftwareBundleProduct
    {
        public SoftwareBundleProductVersion Version { get; set; }

        [XmlAttribute]
        public string DownloadPathURL { get; set; }

        /// <summary>
        /// Groups of categories; the product can be installed when the rules of one group pass.
        /// </summary>
        [XmlArrayItem("Categories")]
        [XmlArrayItem("Category", NestingLevel = 1)]
        public SoftwareBundleProductCategoriesCategory[][] DependsOn { get; set; }
    }

    public class SoftwareBundleProductVersion
    {
        [XmlAttribute]
        public string MajorVersion { get; set; }
        [XmlAttribute]
        public string MinorVersion { get; set; }
        [XmlAttribute]
        public string BuildNumber { get; set; }
        [XmlAttribute]
        public string Revision { get; set; }
    }

    public class TorritixSoftwareBundleProductVersion : SoftwareBundleProductVersion
    {
    }

    /// <summary>
    /// A WMI value (Select Property from Class where Where) matched against Include and Exclude
    /// regular expressions.
    /// </summary>
    public class SoftwareBundleProductCategoriesCategory
    {
        [XmlAttribute]
        public string Class { get; set; }
        [XmlAttribute]
        public string Property { get; set; }
        [XmlAttribute]
        public string Where { get; set; }

        [XmlArrayItem("Regex")]
        public string[] Include { get; set; }

        [XmlArrayItem("Regex")]
        public string[] Exclude { get; set; }
    }
}
