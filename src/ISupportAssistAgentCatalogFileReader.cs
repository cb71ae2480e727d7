/*
 * Reads the catalog XML into a bundle and returns its product array for a project type.
 */
using Torritix.SupportAssist.Client.DomainModel;

namespace Torritix.SupportAssist.Client.AutoUpdateUtilities
{
    public interface ISupportAssistAgentCatalogFileReader
    {
       
        SoftwareBundleProduct[] GetProductsDetailFromCatalogFile(string fileName,string ProjectType);
        TorritixSoftwareBundle ReadSupportAssistAgentSoftwareBundle(string fileName);

    }
}
