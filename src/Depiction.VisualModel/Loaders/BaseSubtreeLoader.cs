/*
 * Base for loaders that read one part of a saved persistence memento from its own XML file.
 * LoadSubtree locates the file, optionally validates it against a schema embedded in the
 * Depiction.DomainModel assembly, rewinds the stream and hands it to the subclass's Load; saving
 * is left wholly to subclasses.
 */
using System.IO;
using System.Reflection;
using Depiction.DomainModel;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;
using System;

namespace Depiction.VisualModel.Loaders
{
	public abstract class BaseSubtreeLoader : ISubtreeLoader
	{
		public abstract void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo);
		protected abstract void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo);

		public void LoadSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
		{
			// For example a DataPath of "data" and XMLFileName "elements.xml" give
			// "data\elements.xml".
			var path = Path.Combine(subtreeInfo.DataPath, subtreeInfo.XMLFileName);

			// A missing file is not an error; the memento is left untouched.
			if (!File.Exists(path))
			{
                return;
			}

			// FileShare.Read lets other readers open the file while it is being loaded.
			using(var subtreeFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				// Validate the subtree if schema file is specified.
				if (!String.IsNullOrEmpty(subtreeInfo.SchemaResourcePath))
				{
                    // Schemas are looked up only in this assembly, by manifest resource name.
                    Assembly resourceAssembly = Assembly.Load(new AssemblyName("Depiction.DomainModel"));
                    using (var schemaStream = resourceAssembly.GetManifestResourceStream(subtreeInfo.SchemaResourcePath))
                    {
                        // If no resource matches the name, validation is skipped and loading goes
                        // on.
                        if (null != schemaStream)
                        {
                            var result = SchemaValidator.ValidateXmlStream(subtreeFileStream, schemaStream);
                            // Invalid XML throws before Load, so subclasses never see a file that
                            // failed validation; the using blocks still close both streams.
                            if (!result.IsValid)
                                throw new Exception(string.Format("Schema validation error: {0}",
                                                                  result.EventArgs.Message));
                        }
                    }

                }
				// Reset the subtree stream after schema validation, since it leaves the stream at an undetermined place
				subtreeFileStream.Position = 0;
				// Subclasses receive the stream at position 0, and it is closed as soon as Load
				// returns.
				Load(memento, subtreeFileStream, subtreeInfo);
			}
		}
	}
}
