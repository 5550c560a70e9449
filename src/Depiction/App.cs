/*
 * The desktop program's start: the product and the notification service are set up, the licence
 * is checked (the program ends when it is refused), the splash screen shows, and
 * DepictionWindowActions opens the main window, with the story file given on the command line.
 */
using System;
using System.Windows;
using Depiction.Core;
using Depiction.Core.Service;
using Depiction.UI.Core;
using Depiction.UI.Core.Product;
using Depiction.VisualModel.DialogActions;
using Depiction.VisualModel.License;

namespace Depiction
{
    public class App : Application
    {
        [STAThread]
        public static int Main(string[] args)
        {
            var app = new App { ShutdownMode = ShutdownMode.OnMainWindowClose };
            UIAccess.Product = new DepictionProduct();
            CommonData.depictionAccessInternalHandle.NotificationService = new NotificationService();

            var licensingManager = new LicensingManager();
            if (!licensingManager.CheckLicense())
                return 1;

            var splash = new SplashScreen("DepictionLogoWhite.png");
            new DepictionWindowActions(licensingManager, app, splash).StartMainApp(args.Length > 0 ? args[0] : string.Empty);
            return 0;
        }
    }
}
