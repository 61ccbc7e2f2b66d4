/*
 * Starts a chosen executable with the current thread's UI culture set to a chosen culture, taking
 * both from command-line arguments or, if either is missing, from a window. App_Startup reads the
 * "apppath" and "uiculture" arguments through GetArgValue. When both are present it calls Launcher
 * directly; otherwise MainWindow's launch button makes the same call. Launcher runs the executable
 * in a new AppDomain on the calling thread. Exceptions left unhandled on the dispatcher are shown
 * in a message box and end the app.
 */
namespace CultureSwitcher
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Text.RegularExpressions;
    using System.Windows.Threading;
    using System.Globalization;
    using System.Threading;

    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// ShowDialog blocks until the window closes, so the Shutdown below runs only after either
        /// path has finished.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {
            var appPath = GetArgValue("apppath", e.Args);
            var uiCulture = GetArgValue("uiculture", e.Args);

            // A missing value from either argument falls back to the interactive window.
            if (appPath == null || uiCulture == null)
            {
                var mainWindow = new MainWindow();
                mainWindow.ShowDialog();
            }
            else
            {
                Launcher.LaunchAppInSpecifiedCulture(appPath, uiCulture);
            }

            Application.Current.Shutdown();
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string message = string.Format("Couldn't launch application in specified UI culture:\r\n\r\n{0}" +
                "\r\n\r\nMake sure both /apppath and /culture command line arguments are provided eg:" +
                "\r\n\r\ncultureswitcher.exe /apppath:c:\\app.exe /uiculture:fr-FR", e.Exception.ToString());

            MessageBox.Show(message);

            // Marks the exception handled, then shuts down: a direct launch has no window whose
            // closing would end the app.
            e.Handled = true;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Returns the value from the first argument in order that matches, or null if none does;
        /// the "/" prefix is not part of the pattern, so "uiculture:fr-FR" without a slash also
        /// yields "fr-FR".
        /// </summary>
        private string GetArgValue(string argname, string[] args)
        {
            // Lookbehind makes the value everything after "name:" to the end of the argument,
            // case-insensitive; e.g. "/AppPath:c:\app.exe" yields "c:\app.exe", and a path
            // containing spaces is kept whole.
            string argRegexPattern = string.Format("(?i:(?<={0}:).+)", argname);

            foreach (string arg in args)
            {
                var match = Regex.Match(arg, argRegexPattern);

                if (match.Success)
                    return match.Value;
            }

            return null;
        }
    }

    internal static class Launcher
    {
        public static void LaunchAppInSpecifiedCulture(string appPath, string uiCulture)
        {
            // An unrecognized culture name throws here, before any domain is created.
            var cultureInfo = new CultureInfo(uiCulture);

            // Only the UI culture is set, not CurrentCulture. ExecuteAssembly runs the launched
            // program's Main on this same thread, so it starts with this culture.
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            // A new GUID gives each launch a distinct domain name.
            var appDomainId = Guid.NewGuid().ToString();
            var newDomain = AppDomain.CreateDomain(appDomainId);

            // Blocks until the launched program's Main returns; a crash in it surfaces here as an
            // exception, and the domain is unloaded either way.
            try
            {
                newDomain.ExecuteAssembly(appPath);
            }
            finally
            {
                AppDomain.Unload(newDomain);
            }
        }
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // AllCultures includes neutral and specific cultures, so entries like "fr" and "fr-FR"
            // both appear.
            uiCulturesComboBox.DataContext = CultureInfo.GetCultures(CultureTypes.AllCultures);
            var sortDescription = new System.ComponentModel.SortDescription();
            sortDescription.PropertyName = "EnglishName";
            sortDescription.Direction = System.ComponentModel.ListSortDirection.Ascending;
            // Sorting the default view orders the combo box by EnglishName. Clearing first keeps a
            // single sort if Loaded fires again.
            System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(uiCulturesComboBox.DataContext);
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(sortDescription);
        }

        /// <summary>
        /// Closing the window in any way ends the application.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void getAppPathButton_Click(object sender, RoutedEventArgs e)
        {
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "Application to Test (*.exe)|*.exe";
            fileDialog.FileName = appPathTextBox.Text;

            var userSelected = fileDialog.ShowDialog();

            // Only OK sets the path; a cancelled or dismissed dialog
            // leaves the text unchanged.
            if (userSelected == true)
                appPathTextBox.Text = fileDialog.FileName;
        }

        private void launchAppInSpecifiedUICultureButton_Click(object sender, RoutedEventArgs e)
        {
            var appPath = appPathTextBox.Text;
            var uiCulture = uiCulturesComboBox.SelectedItem as CultureInfo;

            // The launch needs a non-empty path and a selected culture.
            if (string.IsNullOrEmpty(appPath) || uiCulture == null)
            {
                MessageBox.Show("Please provide the Application Path and the UI Culture.");
            }
            else
            {
                // The window is hidden while the launch blocks. Close then raises Closed, which
                // shuts the application down.
                this.Hide();
                Launcher.LaunchAppInSpecifiedCulture(appPath, uiCulture.Name);
                this.Close();
            }
        }   
    }
}
