/*
 * The program's main window: the map, the menus and panels over it, and the screens shown before
 * a depiction is open (welcome, samples, choosing an area, loading).
 */
using System;
using System.IO;
using System.Windows;
using Depiction.UI.Core;
using Depiction.UI.Core.ValueObject;

namespace Depiction.UIElements
{
    public partial class DepictionMainWindow : Window
    {
        public enum IntroScreens
        {
            WelcomeUi,
            ChooseExampleUi,
            SetAreaUi,
            Loading,
            MainMapUi,
            QuickStartScreen
        }

        public DepictionMainWindow()
        {
            InitializeComponent();
            Title = UIAccess.Product.ProductName;
            welcomeTitle.Text = string.Format("Welcome to {0}", UIAccess.Product.ProductName);
            SetIntroScreenTo(IntroScreens.WelcomeUi);
        }

        /// <summary>
        /// The story file named on the command line, opened once the window is up.
        /// </summary>
        public string FileToOpen { get; set; }

        public void SetIntroScreenTo(IntroScreens screen)
        {
            // The program's start, which a failed or cancelled load goes back to: the welcome screen.
            if (screen == IntroScreens.QuickStartScreen) screen = IntroScreens.WelcomeUi;
            // Loading is where the area is chosen: the map and the region frame on MenuLayoutCanvas are
            // in front. That canvas is never collapsed, so it has its size when the frame is sized on it.
            var intro = screen != IntroScreens.MainMapUi && screen != IntroScreens.Loading;
            introScreens.Visibility = Shown(intro);
            welcomeScreen.Visibility = Shown(screen == IntroScreens.WelcomeUi || screen == IntroScreens.SetAreaUi);
            welcomeChoices.Visibility = Shown(screen == IntroScreens.WelcomeUi);
            backButton.Visibility = Shown(screen == IntroScreens.SetAreaUi);
            sampleScreen.Visibility = Shown(screen == IntroScreens.ChooseExampleUi);
            menuAndInfoGrid.Visibility = Shown(screen == IntroScreens.MainMapUi);
            if (screen == IntroScreens.ChooseExampleUi)
                sampleList.ItemsSource = SampleFile.FindSamples(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples"), UIAccess.Product.FileExtension);
        }

        public void GoToWorldCanvasScreen()
        {
            SetIntroScreenTo(IntroScreens.MainMapUi);
        }

        public void EnableMainWindowRoot()
        {
            LayoutRoot.IsEnabled = true;
        }

        public void DisableMainWindowRoot()
        {
            LayoutRoot.IsEnabled = false;
        }

        private static Visibility Shown(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
