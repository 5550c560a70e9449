/*
 * Saves a story to its file and opens it again. The file is a zip (with the product's file
 * password, if it sets one) of a tree with one folder per part of the story:
 *
 *   storyMemento.xml                      <storyMemento version="7" />
 *   Story/Story.xml                       the story (region, annotations, ...)
 *   ElementTypes/*.dml                    the story's element types
 *   Elements/Elements.xml                 the placed elements
 *   UnregisteredElements/Elements.xml     the elements not yet placed
 *   InteractionRules/InteractionRules.xml the interaction rules
 *   InteractionGraph/InteractionGraphElements.xml which rule fired between which elements
 *   RasterImages/RasterImages.xml         the raster images (PNGs in RasterImages/binaryFiles)
 *   VisualData/VisualData.xml             the view and its revealers
 *
 * Each part is written and read by its subtree loader. The loaders live in the visual model,
 * which builds on this assembly, so they are created by type name. A file of an older version
 * is upgraded first, on a copy of its tree, by the import filters (also found by name).
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Depiction.API;
using Depiction.Core.Interface;
using Depiction.DomainModel.DepictionExceptions;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;
using Depiction.UI.Core;
using Depiction.Utility;
using ICSharpCode.SharpZipLib.Zip;

namespace Depiction.DomainModel
{
    public class StoryPersistence
    {
        /// <summary>
        /// The version of the files this program writes; the import filters upgrade older ones.
        /// </summary>
        public const int CurrentFileVersion = 7;
        public const string StoryFilename = "storyMemento.xml";
        public const string TempSaveDirectory = "tempSaveDir";
        private const string LoaderNamespace = "Depiction.VisualModel.Loaders.";
        private const string LoaderAssembly = ", Depiction.VisualModel";
        private const string ImportFilterType = "Cyrono.ImportFilters.CyronoImportFilter, Cyrono.ImportFilters";

        /// <summary>
        /// The parts in the order they load: the story first, the interaction graph after the elements.
        /// </summary>
        public static readonly string[][] Subtrees =
            {
                new[] { "Story", "Story.xml", "StorySubtreeLoader", "Loading story..." },
                new[] { "ElementTypes", "", "ElementTypesSubtreeLoader", "Loading element types..." },
                new[] { "Elements", "Elements.xml", "ElementSubtreeLoader", "Loading elements..." },
                new[] { "UnregisteredElements", "Elements.xml", "UnregisteredElementSubtreeLoader", "Loading unplaced elements..." },
                new[] { "InteractionRules", "InteractionRules.xml", "InteractionRulesSubtreeLoader", "Loading interaction rules..." },
                new[] { "InteractionGraph", "InteractionGraphElements.xml", "InteractionGraphElementsSubtreeLoader", "Loading interactions..." },
                new[] { "RasterImages", "RasterImages.xml", "RasterImagesSubtreeLoader", "Loading images..." },
                new[] { "VisualData", "VisualData.xml", "VisualDataSubtreeLoader", "Loading view..." }
            };

        /// <summary>
        /// The version the last opened file was saved with (before any upgrade).
        /// </summary>
        public static int OriginalVersionOfCurrentLoadedDepiction { get; private set; }

        public static int PercentOfOperationCompleted { get; set; }

        /// <summary>
        /// Reports the progress to the worker, if any; true when the user has cancelled, and then
        /// the operation is marked cancelled.
        /// </summary>
        public static bool ReportProgressCheckForCancel(BackgroundWorker worker, int percent, string message, DoWorkEventArgs e)
        {
            if (worker == null) return false;
            if (worker.WorkerReportsProgress)
                worker.ReportProgress(Math.Min(percent, 100), message);
            if (!worker.CancellationPending) return false;
            if (e != null) e.Cancel = true;
            return true;
        }

        public void SaveDepictionToFile(IVisualData visualData, IStory story, ElementTupleList elementRulePairs, string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            var tree = NewTempDirectory();
            try
            {
                var memento = new PersistenceMemento { Story = story, VisualData = visualData, ElementRulePairs = elementRulePairs };
                new XDocument(new XElement("storyMemento", new XAttribute("version", CurrentFileVersion))).Save(Path.Combine(tree, StoryFilename));
                int percent = 0;
                foreach (var subtree in Subtrees)
                {
                    percent += 100 / (Subtrees.Length + 1);
                    if (ReportProgressCheckForCancel(worker, percent, subtree[3].Replace("Loading", "Saving"), e)) return;
                    CreateLoader(subtree).SaveSubtree(memento, Info(tree, subtree));
                }
                var packed = Path.Combine(NewTempDirectory(), Path.GetFileName(fileName));
                PackTree(tree, packed);
                File.Copy(packed, fileName, true);
                FileSystemHelper.RecursivelyDeleteDirectory(Path.GetDirectoryName(packed));
            }
            finally
            {
                FileSystemHelper.RecursivelyDeleteDirectory(tree);
            }
        }

        /// <summary>
        /// Opens a story file, upgrading it first if an older version wrote it. Null when the load
        /// was cancelled.
        /// </summary>
        public static IStory LoadStoryFromFile(string fileName, BackgroundWorker worker, DoWorkEventArgs e)
        {
            var unpacked = NewTempDirectory();
            var tree = unpacked;
            try
            {
                try
                {
                    UnpackTree(fileName, unpacked);
                }
                catch (Exception ex)
                {
                    throw new DepictionDeserializationException(string.Format("it is not a {0} file", UIAccess.Product.StoryName), ex);
                }
                tree = UpgradeTree(unpacked);

                var memento = new PersistenceMemento();
                foreach (var subtree in Subtrees)
                {
                    if (ReportProgressCheckForCancel(worker, ++PercentOfOperationCompleted, subtree[3], e)) return null;
                    CreateLoader(subtree).LoadSubtree(memento, Info(tree, subtree));
                    if (memento.Story == null)
                        throw new DepictionDeserializationException("it holds no story");
                    if (memento.Story.PrototypeRepository == null)
                        memento.Story.PrototypeRepository = new Factory.PrototypeRepository();
                }
                if (memento.Story.InteractionRuleRepository == null)
                    memento.Story.InteractionRuleRepository = new InteractionRuleRepository();
                if (memento.VisualData != null)
                    DomainAccess.VisualData = memento.VisualData;
                DomainAccess.Router = new Router(memento.Story.ElementRepository, memento.Story.InteractionRuleRepository);
                if (memento.ElementRulePairs != null)
                    DomainAccess.Router.ElementRulePairs = memento.ElementRulePairs;
                return memento.Story;
            }
            finally
            {
                FileSystemHelper.RecursivelyDeleteDirectory(unpacked);
                FileSystemHelper.RecursivelyDeleteDirectory(tree);
            }
        }

        /// <summary>
        /// Reads the tree's version; an older tree is copied and the import filters bring the copy
        /// to the current version. Returns the tree to load from (the copy, or the tree itself).
        /// </summary>
        public static string UpgradeTree(string tree)
        {
            var mementoFile = Path.Combine(tree, StoryFilename);
            int version = 1;
            if (File.Exists(mementoFile))
                version = (int?)XDocument.Load(mementoFile).Root.Attribute("version") ?? 1;
            OriginalVersionOfCurrentLoadedDepiction = version;
            if (version > CurrentFileVersion)
                throw new DepictionDeserializationException("it was saved by a newer version of the program");
            if (version == CurrentFileVersion) return tree;

            var filterType = Type.GetType(ImportFilterType, true);
            var filter = filterType.GetMethod("CreateImportFilterFromVersionXToCurrentVersion").Invoke(null, new object[] { version, CurrentFileVersion });
            if (filter == null)
                throw new DepictionDeserializationException(string.Format("no upgrade from version {0} is known", version));
            var upgraded = NewTempDirectory();
            FileSystemHelper.CopyDirectory(tree, upgraded, true);
            try
            {
                filterType.GetMethod("DoImport").Invoke(filter, new object[] { tree, upgraded });
            }
            catch (TargetInvocationException ex)
            {
                FileSystemHelper.RecursivelyDeleteDirectory(upgraded);
                throw new DepictionDeserializationException(string.Format("its upgrade from version {0} failed: {1}", version, ex.InnerException.Message), ex.InnerException);
            }
            return upgraded;
        }

        public static void PackTree(string treeDirectory, string fileName)
        {
            var zip = new FastZip { CreateEmptyDirectories = true };
            if (!string.IsNullOrEmpty(UIAccess.Product.FilePassword))
                zip.Password = UIAccess.Product.FilePassword;
            zip.CreateZip(fileName, treeDirectory, true, null);
        }

        public static void UnpackTree(string fileName, string treeDirectory)
        {
            var zip = new FastZip { CreateEmptyDirectories = true };
            if (!string.IsNullOrEmpty(UIAccess.Product.FilePassword))
                zip.Password = UIAccess.Product.FilePassword;
            zip.ExtractZip(fileName, treeDirectory, null);
        }

        private static SubtreeInfo Info(string tree, string[] subtree)
        {
            return new SubtreeInfo(Path.Combine(tree, subtree[0]), subtree[1], null);
        }

        private static ISubtreeLoader CreateLoader(string[] subtree)
        {
            return (ISubtreeLoader)Activator.CreateInstance(Type.GetType(LoaderNamespace + subtree[2] + LoaderAssembly, true));
        }

        private static string NewTempDirectory()
        {
            var path = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath, TempSaveDirectory, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
