using System;
using System.Collections.Specialized;
using System.Windows;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.VisualModel.UtilityMessageBox;
using Depiction.API.ValueObject;
using Depiction.VisualModel.Command;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;
using Depiction.VisualModel.NewWPFOverrides;
using Depiction.VisualModel.WpfOverrides;
using Depiction.Core.Service;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Entity
{
    ///<summary>
    ///Entity class for VisualData
    /// this gets saved when the story is saved
    ///</summary>
    public class VisualData : IVisualData, IXmlSerializable
    {
        public ViewportExtent viewportExtent;

        ///<summary>
        ///The default constructor
        ///</summary>
        public VisualData()
        {
            ScaleX = 1;
            ScaleY = 1;
            ZoomFactor = 100;
            Depiction.UI.Core.UIAccess.DefaultConfirmer = new Confirmer();
            RevealerCollection = new ThreadSafeObservableCollection<IRevealer>();
            AttachCollectionChangeEventsToDisplayers();
        }

        public ThreadSafeObservableCollection<IRevealer> RevealerCollection
        {
            get { return Depiction.UI.Core.UIAccess.RevealerCollection; }
            set { Depiction.UI.Core.UIAccess.RevealerCollection = value; }
        }

        public IElementDisplayer PrimaryDisplayer
        {
            get { return Depiction.UI.Core.UIAccess.PrimaryDisplayer; }
            set { Depiction.UI.Core.UIAccess.PrimaryDisplayer = value; }
        }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double TransX { get; set; }

        public double TransY { get; set; }

        public double OnePixelWidthInWorldCanvas { get; set; }

        public double ZoomFactor { get; set; }

        public IGeoExtent ViewportExtent
        {
            get { return viewportExtent; }
            set { if (value is ViewportExtent) viewportExtent = value as ViewportExtent; else throw new Exception("ViewportExtent must be of type ViewportExtent"); }
        }

        /// <summary>
        /// This is so the collection changed event is received,
        /// so that the story knows that something has been dirtied
        /// </summary>
        protected void AttachCollectionChangeEventsToDisplayers()
        {
            RevealerCollection.CollectionChanged += RevealerCollection_CollectionChanged;
        }

        private static void RevealerCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CommonData.Story != null)
                CommonData.Story.NeedSaving = true;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string visualDataNamespaceUri = "http://depiction.com";
            //Start the reader on the path to the ScaleTranslate
            reader.ReadStartElement();
            //Read the TransX Element, and convert to a double
            if (reader.Name.Equals("TransX"))
                TransX = reader.ReadElementContentAsDouble("TransX", visualDataNamespaceUri);
            //Read the TransY Element, and convert to Double
            if (reader.Name.Equals("TransY"))
                TransY = reader.ReadElementContentAsDouble("TransY", visualDataNamespaceUri);
            //Read the ScaleX element, and convert to Double
            if (reader.Name.Equals("ScaleX"))
                ScaleX = reader.ReadElementContentAsDouble("ScaleX", visualDataNamespaceUri);
            //Read the ScaleY element, and convert to Double
            if (reader.Name.Equals("ScaleY"))
                ScaleY = reader.ReadElementContentAsDouble("ScaleY", visualDataNamespaceUri);
            //If it has a viewportExtent element, read it and convert to viewportExtent
            if (reader.Name.Equals("ViewportExtent"))
                viewportExtent = SerializationService.Deserialize<ViewportExtent>("ViewportExtent", reader);
            PrimaryDisplayer = SerializationService.Deserialize<DepictionCanvas>("primaryDisplayer", reader);
            //Read the revealers
            var revealers = SerializationService.DeserializeItemList<IRevealer>("revealers", typeof(DepictionRevealerCanvas), reader);
            RevealerCollection = new ThreadSafeObservableCollection<IRevealer>(revealers);
            AttachCollectionChangeEventsToDisplayers();
            //we need this to end on the close tag, which will be its parents
            //next root
            while (!reader.NodeType.Equals(XmlNodeType.EndElement))
            {
                reader.Read();
            }
            //if we ended on the end element, finish
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            string visualDataNamespaceUri = "http://depiction.com";
            writer.WriteElementString("TransX", visualDataNamespaceUri, XmlConvert.ToString(TransX));
            writer.WriteElementString("TransY", visualDataNamespaceUri, XmlConvert.ToString(TransY));
            writer.WriteElementString("ScaleX", visualDataNamespaceUri, XmlConvert.ToString(ScaleX));
            writer.WriteElementString("ScaleY", visualDataNamespaceUri, XmlConvert.ToString(ScaleY));


            DepictionCanvasVisualModelHack canvas = VisualAccess.WorldCanvas;

            if (canvas != null)
            {
                FrameworkElement canvasParent = (FrameworkElement)canvas.Parent;
                Rect visibleViewport = new Rect(0, 0, canvasParent.ActualWidth, canvasParent.ActualHeight);
                ViewportExtent = new ViewportExtent(canvas.VisibleViewportLatLongSize, visibleViewport.Width, visibleViewport.Height);
            }
            SerializationService.Serialize<ViewportExtent>("ViewportExtent", viewportExtent, writer);
            SerializationService.Serialize<DepictionCanvas>("primaryDisplayer", PrimaryDisplayer as DepictionCanvas, writer);
            SerializationService.SerializeItemList<IRevealer>("revealers", typeof(DepictionRevealerCanvas), RevealerCollection, writer);
        }
    }
}
