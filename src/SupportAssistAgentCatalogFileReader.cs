using System.IO;
using System.Xml.Serialization;
using Torritix.SupportAssist.Client.DomainModel;


namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    /// <summary>
    /// Deserializes the agent catalog XML into the bundle and selects the product list by project
    /// type.
    /// </summary>
    public class SupportAssistAgentCatalogFileReader : ISupportAssistAgentCatalogFileReader
    {
       
        private TorritixSoftwareBundle _torritixSoftwareBundle;

        /// <summary>
        /// create SupportAssistAgentSoftwareBundle object from the string containing content of SUPPORTASSISTAGENTCATALOG.XML file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public TorritixSoftwareBundle ReadSupportAssistAgentSoftwareBundle(string fileName)
        {
            using (StreamReader readStreamReader = new StreamReader(File.OpenRead(fileName)))
            {// open and read SUPPORTASSISTAGENTCATALOG.XML and close..
                XmlSerializer reader =
                    new XmlSerializer(typeof(TorritixSoftware));
                 TorritixSoftware torritixSoftwareObject = (TorritixSoftware)reader.Deserialize(readStreamReader);
                _torritixSoftwareBundle = torritixSoftwareObject.Bundle;
            }
            return _torritixSoftwareBundle;

        }

        /// <summary>
        /// create SupportAssistAgentSoftwareBundle object from the string containing content of SUPPORTASSISTAGENTCATALOG.XML file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public SoftwareBundleProduct[] GetProductsDetailFromCatalogFile(string fileName,string ProjectType)
        {
            
            TorritixSoftwareBundle torritixSoftwareBundle = ReadSupportAssistAgentSoftwareBundle(fileName);
            // Only "commercial" (compared ignoring case) selects the commercial products. Any
            // other value, including null, gets the consumer products.
            if(string.Equals(ProjectType, EProjectType.commercial.ToString(), System.StringComparison.InvariantCultureIgnoreCase))
            {
              return torritixSoftwareBundle.CommercialProducts;

            }
            return torritixSoftwareBundle.ConsumerProducts;
            
        }

    }
}
