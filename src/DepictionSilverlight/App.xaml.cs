/*
 * The web viewer's start: the host page (DepictionViewer.html) passes the address of the
 * published depictionForweb.xml and of its Images folder in InitParams; they become the
 * application resources "depictionXMLURI" and "depictionImagesLocation" that DepictionLoader
 * reads, and the DepictionViewer, which starts the load, becomes the root visual.
 */
using System.Windows;
using DepictionSilverlight.UI;

namespace DepictionSilverlight
{
    public partial class App : Application
    {
        public App()
        {
            Startup += Application_Startup;
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Resources.Add("depictionXMLURI", e.InitParams["depictionXMLURI"]);
            Resources.Add("depictionImagesLocation", e.InitParams["depictionImagesLocation"]);
            RootVisual = new DepictionViewer();
        }
    }
}
