/*
 * Where one part of a story lives in the unpacked story tree: its folder, its XML file in that
 * folder, and the name of the XSD (a resource of this assembly) it is checked against, if any.
 */
namespace Depiction.DomainModel.ValueObject
{
    public class SubtreeInfo
    {
        public SubtreeInfo(string dataPath, string xmlFileName, string schemaResourcePath)
        {
            DataPath = dataPath;
            XMLFileName = xmlFileName;
            SchemaResourcePath = schemaResourcePath;
        }

        public string DataPath { get; private set; }
        public string XMLFileName { get; private set; }
        public string SchemaResourcePath { get; private set; }
    }
}
