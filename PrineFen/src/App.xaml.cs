using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using PdfSharp.Fonts;
using PrineFen.Properties;

namespace PrineFen
{
    /// <summary>
    /// Точка входа: язык из настроек, папки плагинов, главное окно с MainViewModel.
    /// </summary>
    public partial class App : Application
    {
        private MainViewModel mainViewModel;

        /// <summary>
        /// Язык интерфейса. Сохраняется в настройках, полностью применяется после перезапуска.
        /// </summary>
        public static CultureInfo Language
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                Settings.Default.Localization = value;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // кодовая страница 1251 (BytesStringParser)
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // шрифты отчета PDF
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;

            Language = Settings.Default.Localization ?? CultureInfo.GetCultureInfo(MainViewModel.RuRu);

            // DirectoryCatalog в PluginHost требует существующие папки
            Directory.CreateDirectory(Path.Combine(PluginHost.AssemblyDirectory, "plugins", "communicators"));

            mainViewModel = new MainViewModel();
            MainWindow = new MainWindow { DataContext = mainViewModel };
            MainWindow.Show();
            mainViewModel.Init();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            mainViewModel.TabsPanel?.Dispose();
            Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
