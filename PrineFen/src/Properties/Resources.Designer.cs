namespace PrineFen.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrineFen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с названием компании.
        /// </summary>
        public static string AboutWindow_AssemblyCompany {
            get {
                return ResourceManager.GetString("AboutWindow_AssemblyCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с авторскими правами.
        /// </summary>
        public static string AboutWindow_AssemblyCopyright {
            get {
                return ResourceManager.GetString("AboutWindow_AssemblyCopyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Версия&quot;.
        /// </summary>
        public static string AboutWindow_AssemblyVersion {
            get {
                return ResourceManager.GetString("AboutWindow_AssemblyVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Основные возможности&quot;.
        /// </summary>
        public static string AboutWindow_Description {
            get {
                return ResourceManager.GetString("AboutWindow_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;История&quot;.
        /// </summary>
        public static string AboutWindow_History {
            get {
                return ResourceManager.GetString("AboutWindow_History", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Программное обеспечения PrineFen&quot;.
        /// </summary>
        public static string AboutWindow_ProgramName {
            get {
                return ResourceManager.GetString("AboutWindow_ProgramName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Укажите адрес в HEX формате&quot;.
        /// </summary>
        public static string AddressHexValidation_PleaseEnterAddressInHex {
            get {
                return ResourceManager.GetString("AddressHexValidation_PleaseEnterAddressInHex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Все&quot;.
        /// </summary>
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отмена&quot;.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Закрыть&quot;.
        /// </summary>
        public static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команды&quot;.
        /// </summary>
        public static string Commands {
            get {
                return ResourceManager.GetString("Commands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команды&quot;.
        /// </summary>
        public static string CommunicationView_Commands {
            get {
                return ResourceManager.GetString("CommunicationView_Commands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Интерфейс.
        /// </summary>
        public static string CommunicationView_CommunicationType {
            get {
                return ResourceManager.GetString("CommunicationView_CommunicationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Подключиться к модулю&quot;.
        /// </summary>
        public static string CommunicationView_ConnectToModule {
            get {
                return ResourceManager.GetString("CommunicationView_ConnectToModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отключиться от модуля&quot;.
        /// </summary>
        public static string CommunicationView_DisconnectModule {
            get {
                return ResourceManager.GetString("CommunicationView_DisconnectModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Заблокировать логику тревоги&quot;.
        /// </summary>
        public static string CommunicationView_LockAlarmLogic {
            get {
                return ResourceManager.GetString("CommunicationView_LockAlarmLogic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Инструменты для обмена&quot;.
        /// </summary>
        public static string CommunicationView_ModuleCommanucatorTools {
            get {
                return ResourceManager.GetString("CommunicationView_ModuleCommanucatorTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Считать все с модуля&quot;.
        /// </summary>
        public static string CommunicationView_ReadAllFromModule {
            get {
                return ResourceManager.GetString("CommunicationView_ReadAllFromModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Считать текущий элемент с модуля&quot;.
        /// </summary>
        public static string CommunicationView_ReadCurrentNode {
            get {
                return ResourceManager.GetString("CommunicationView_ReadCurrentNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сброс модуля&quot;.
        /// </summary>
        public static string CommunicationView_ResetModule {
            get {
                return ResourceManager.GetString("CommunicationView_ResetModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранить в EEPROM&quot;.
        /// </summary>
        public static string CommunicationView_SaveInEEPROM {
            get {
                return ResourceManager.GetString("CommunicationView_SaveInEEPROM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Разблокировать логику тревоги&quot;.
        /// </summary>
        public static string CommunicationView_UnlockAlarmLogic {
            get {
                return ResourceManager.GetString("CommunicationView_UnlockAlarmLogic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сравнить настроки с модулем&quot;.
        /// </summary>
        public static string CommunicationView_VerifyData {
            get {
                return ResourceManager.GetString("CommunicationView_VerifyData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Записать все в модуль&quot;.
        /// </summary>
        public static string CommunicationView_WriteAllToModule {
            get {
                return ResourceManager.GetString("CommunicationView_WriteAllToModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Записать текущий элемент в модуль&quot;.
        /// </summary>
        public static string CommunicationView_WriteCurrentNode {
            get {
                return ResourceManager.GetString("CommunicationView_WriteCurrentNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Ошибка выполнения команды&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandError {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команда блокировки логики тревоги не найдена&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandLockAlarmLogicNotFound {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandLockAlarmLogicNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команда сброса модуля не найдена&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandResetModuleNotFound {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandResetModuleNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команда записи в EEPROM не найдена&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandSaveToEEPORMNotFound {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandSaveToEEPORMNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команда успешно выполнена&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandSuccess {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Команда разблокировки логики тревоги не найдена&quot;.
        /// </summary>
        public static string CommunicationViewModel_CommandUnockAlarmLogicNotFound {
            get {
                return ResourceManager.GetString("CommunicationViewModel_CommandUnockAlarmLogicNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Добавить в очередь на запись&quot;.
        /// </summary>
        public static string CommunicationViewModel_ErrorWritingParam {
            get {
                return ResourceManager.GetString("CommunicationViewModel_ErrorWritingParam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Ошибка записи параметров&quot;.
        /// </summary>
        public static string CommunicationViewModel_ErrorWritingParams {
            get {
                return ResourceManager.GetString("CommunicationViewModel_ErrorWritingParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Не определено&quot;.
        /// </summary>
        public static string CommunicationViewModel_NotDetermined {
            get {
                return ResourceManager.GetString("CommunicationViewModel_NotDetermined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выполнение команды&quot;.
        /// </summary>
        public static string CommunicationViewModel_PerformCommand {
            get {
                return ResourceManager.GetString("CommunicationViewModel_PerformCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Считывание параметров&quot;.
        /// </summary>
        public static string CommunicationViewModel_Reading {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Reading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выполнить команду сохранения в EEPROM?&quot;.
        /// </summary>
        public static string CommunicationViewModel_SaveToEEPROMQuestion {
            get {
                return ResourceManager.GetString("CommunicationViewModel_SaveToEEPROMQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Настройки&quot;.
        /// </summary>
        public static string CommunicationViewModel_Settings {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Запись параметров&quot;.
        /// </summary>
        public static string CommunicationViewModel_Writing {
            get {
                return ResourceManager.GetString("CommunicationViewModel_Writing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Текущее значение&quot;.
        /// </summary>
        public static string CurrentValue {
            get {
                return ResourceManager.GetString("CurrentValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Просмотр CAN сообщений&quot;.
        /// </summary>
        public static string DebugMode {
            get {
                return ResourceManager.GetString("DebugMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Адрес&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Address {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Адрес&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_AddressHeader {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_AddressHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Тип&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_BaseType {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_BaseType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Длина в битах&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_BitLength {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_BitLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Смещение в битах&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_BitOffset {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_BitOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Форматированное значение&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_CurrentFormattedValue {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_CurrentFormattedValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_CurrentValue {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_CurrentValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Описание&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Description {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Несгруппированные параметры&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_NoParameters {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_NoParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Параметры группы&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Parameter {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Parameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Имя параметра&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_ParameterName {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_ParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Список групп&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_ParametersGroups {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_ParametersGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Обновление&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Refreshing {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Refreshing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;По умолчанию&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_SetDefaultValues {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_SetDefaultValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Установить значения по умолчанию&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_SetDefaultValuesToolTip {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_SetDefaultValuesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Размер в байтах&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_SizeInBytes {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_SizeInBytes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Тэг&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Tag {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Tag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_Value {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение в модуле&quot;.
        /// </summary>
        public static string DefaultNodeEditorView_ValueInModule {
            get {
                return ResourceManager.GetString("DefaultNodeEditorView_ValueInModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Установить значения по умолчанию?&quot;.
        /// </summary>
        public static string DefaultNodeEditorViewModel_SetDefaultValuesQuestion {
            get {
                return ResourceManager.GetString("DefaultNodeEditorViewModel_SetDefaultValuesQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значения для параметров совпадают.&quot;.
        /// </summary>
        public static string DifferencesNotFound {
            get {
                return ResourceManager.GetString("DifferencesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Обнаружены расхождения в значениях параметров.&quot;.
        /// </summary>
        public static string FoundDifferences {
            get {
                return ResourceManager.GetString("FoundDifferences", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файлы конфигуратора модулей (*.modbcf)|*.modbcf|Старые файлы конфигуратора модулей (*.modcfg)|*.modcfg|Все файлы (*.*)|*.*&quot;.
        /// </summary>
        public static string LoadFileSettingsFilter {
            get {
                return ResourceManager.GetString("LoadFileSettingsFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Тестовые запросы&quot;.
        /// </summary>
        public static string LogWindow_TestRequests {
            get {
                return ResourceManager.GetString("LogWindow_TestRequests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Изменение языка&quot;.
        /// </summary>
        public static string MainViewModel_Changing_the_language {
            get {
                return ResourceManager.GetString("MainViewModel_Changing_the_language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Для вступления изменения в силу, необходимо перезапустить программу&quot;.
        /// </summary>
        public static string MainViewModel_For_the_change_to_take_effect__you_must_restart_the_application {
            get {
                return ResourceManager.GetString("MainViewModel_For_the_change_to_take_effect__you_must_restart_the_application", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;О программе&quot;.
        /// </summary>
        public static string MainWindow_About {
            get {
                return ResourceManager.GetString("MainWindow_About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Создать новые настройки на основе&quot;.
        /// </summary>
        public static string MainWindow_CreateNewSettings {
            get {
                return ResourceManager.GetString("MainWindow_CreateNewSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отладчик CAN сообщений&quot;.
        /// </summary>
        public static string MainWindow_Debugger {
            get {
                return ResourceManager.GetString("MainWindow_Debugger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Просмотр сообщений CAN&quot;.
        /// </summary>
        public static string MainWindow_DebuggerToolTip {
            get {
                return ResourceManager.GetString("MainWindow_DebuggerToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Поиск модулей&quot;.
        /// </summary>
        public static string MainWindow_FindModules {
            get {
                return ResourceManager.GetString("MainWindow_FindModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Поиск модулей&quot;.
        /// </summary>
        public static string MainWindow_FindModulesToolTip {
            get {
                return ResourceManager.GetString("MainWindow_FindModulesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Язык&quot;.
        /// </summary>
        public static string MainWindow_Language {
            get {
                return ResourceManager.GetString("MainWindow_Language", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Открыть настройки из файла&quot;.
        /// </summary>
        public static string MainWindow_OpenSettingsFromFile {
            get {
                return ResourceManager.GetString("MainWindow_OpenSettingsFromFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Открытие настроек из файла&quot;.
        /// </summary>
        public static string MainWindow_OpenSettingsFromFileToolTip {
            get {
                return ResourceManager.GetString("MainWindow_OpenSettingsFromFileToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Показать логи&quot;.
        /// </summary>
        public static string MainWindow_ShowLogs {
            get {
                return ResourceManager.GetString("MainWindow_ShowLogs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;PrineFen&quot;.
        /// </summary>
        public static string MainWindow_TitleWindow {
            get {
                return ResourceManager.GetString("MainWindow_TitleWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Пример&quot;.
        /// </summary>
        public static string ModuleDebuggerViewModel_Sample {
            get {
                return ResourceManager.GetString("ModuleDebuggerViewModel_Sample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Настройки&quot;.
        /// </summary>
        public static string ModuleDebuggerViewModel_Settings {
            get {
                return ResourceManager.GetString("ModuleDebuggerViewModel_Settings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значения в модуле&quot;.
        /// </summary>
        public static string ModuleDebuggerViewModel_ValueInModules {
            get {
                return ResourceManager.GetString("ModuleDebuggerViewModel_ValueInModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Добавить&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Add {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Адрес в байтах&quot;.
        /// </summary>
        public static string ModuleDebuggerView_AddressInBytes {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_AddressInBytes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Анализ&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Analysis {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Analysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Среднее: {0:0.###}&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Average {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Average", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Очистить&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Clear {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Clear", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Столбцы&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Columns {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Columns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Количество&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Count {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Count", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Циклически, период (с):&quot;.
        /// </summary>
        public static string ModuleDebuggerView_CyclicPeriod {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_CyclicPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Линии&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Lines {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Lines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Макс: {0}&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Max {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Max", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Мин: {0}&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Min {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Min", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Нет параметров&quot;.
        /// </summary>
        public static string ModuleDebuggerView_NoParameters {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_NoParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Анализ параметров&quot;.
        /// </summary>
        public static string ModuleDebuggerView_ParameterAnalysis {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_ParameterAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Период (с):&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Period {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Period", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;График&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Plot {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Plot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Прочитать&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Read {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Read", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выборок:&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Samples {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Samples", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выборок: {0}&quot;.
        /// </summary>
        public static string ModuleDebuggerView_SamplesCount {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_SamplesCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Масштаб X:&quot;.
        /// </summary>
        public static string ModuleDebuggerView_ScaleX {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_ScaleX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Старт&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Start {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Start", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Стоп&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Stop {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Записать&quot;.
        /// </summary>
        public static string ModuleDebuggerView_Write {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_Write", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Записать команду&quot;.
        /// </summary>
        public static string ModuleDebuggerView_WriteCommand {
            get {
                return ResourceManager.GetString("ModuleDebuggerView_WriteCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Модули&quot;.
        /// </summary>
        public static string ModuleLayoutProvidersControl_Modules {
            get {
                return ResourceManager.GetString("ModuleLayoutProvidersControl_Modules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Добавленные параметры&quot;.
        /// </summary>
        public static string ModuleLayoutView_AddedParameters {
            get {
                return ResourceManager.GetString("ModuleLayoutView_AddedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Измененные параметры&quot;.
        /// </summary>
        public static string ModuleLayoutView_ChangedParameters {
            get {
                return ResourceManager.GetString("ModuleLayoutView_ChangedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сравнить прошивку&quot;.
        /// </summary>
        public static string ModuleLayoutView_CompareSoftware {
            get {
                return ResourceManager.GetString("ModuleLayoutView_CompareSoftware", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Копировать текущий элемент&quot;.
        /// </summary>
        public static string ModuleLayoutView_CopyCurrentNode {
            get {
                return ResourceManager.GetString("ModuleLayoutView_CopyCurrentNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Копирование текущего элемента&quot;.
        /// </summary>
        public static string ModuleLayoutView_CopyCurrentNodeToolTip {
            get {
                return ResourceManager.GetString("ModuleLayoutView_CopyCurrentNodeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Копировать текущий элемент с дочерними группами&quot;.
        /// </summary>
        public static string ModuleLayoutView_CopyWithChildNodes {
            get {
                return ResourceManager.GetString("ModuleLayoutView_CopyWithChildNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Копировать текущий элемент вместе с дочерними группами&quot;.
        /// </summary>
        public static string ModuleLayoutView_CopyWithChildNodesToolTip {
            get {
                return ResourceManager.GetString("ModuleLayoutView_CopyWithChildNodesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Удаленные команды&quot;.
        /// </summary>
        public static string ModuleLayoutView_DeletedCommands {
            get {
                return ResourceManager.GetString("ModuleLayoutView_DeletedCommands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Удаленные параметры&quot;.
        /// </summary>
        public static string ModuleLayoutView_DeletedParameters {
            get {
                return ResourceManager.GetString("ModuleLayoutView_DeletedParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Обнаружено вхождений в группе&quot;.
        /// </summary>
        public static string ModuleLayoutView_FoundMatchesInGroup {
            get {
                return ResourceManager.GetString("ModuleLayoutView_FoundMatchesInGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Импортировать настройки&quot;.
        /// </summary>
        public static string ModuleLayoutView_Import {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Новые команды&quot;.
        /// </summary>
        public static string ModuleLayoutView_NewCommands {
            get {
                return ResourceManager.GetString("ModuleLayoutView_NewCommands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вставить&quot;.
        /// </summary>
        public static string ModuleLayoutView_Paste {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Paste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Повторить&quot;.
        /// </summary>
        public static string ModuleLayoutView_Redo {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Redo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Создать отчет&quot;.
        /// </summary>
        public static string ModuleLayoutView_Report {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Report", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Создание отчета&quot;.
        /// </summary>
        public static string ModuleLayoutView_ReportToolTip {
            get {
                return ResourceManager.GetString("ModuleLayoutView_ReportToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранить&quot;.
        /// </summary>
        public static string ModuleLayoutView_Save {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранить как&quot;.
        /// </summary>
        public static string ModuleLayoutView_SaveAs {
            get {
                return ResourceManager.GetString("ModuleLayoutView_SaveAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Поиск&quot;.
        /// </summary>
        public static string ModuleLayoutView_Search {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сброс результата поиска&quot;.
        /// </summary>
        public static string ModuleLayoutView_SearchReset {
            get {
                return ResourceManager.GetString("ModuleLayoutView_SearchReset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Поиск параметров&quot;.
        /// </summary>
        public static string ModuleLayoutView_SearchToolTip {
            get {
                return ResourceManager.GetString("ModuleLayoutView_SearchToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Найти параметр в дереве&quot;.
        /// </summary>
        public static string ModuleLayoutView_ShowParamInConfig {
            get {
                return ResourceManager.GetString("ModuleLayoutView_ShowParamInConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Прошивка&quot;.
        /// </summary>
        public static string ModuleLayoutView_Software {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Software", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отменить&quot;.
        /// </summary>
        public static string ModuleLayoutView_Undo {
            get {
                return ResourceManager.GetString("ModuleLayoutView_Undo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Обнаружено вхождений&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_Found {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_Found", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Импорт&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_Import {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Для импорта настроек из модуля необходимо сохранить настроки в файл.
        ///Сохранить настройки?&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_ImportWithoutSaveSettings {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_ImportWithoutSaveSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вхождения не найдены&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_MatchesNotFound {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_MatchesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Плагин не найден&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_PlaginNotFound {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_PlaginNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отчет&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_SaveReportAs {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_SaveReportAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Настройки сохранены. Начать чтение и запись настроек в модуль?&quot;.
        /// </summary>
        public static string ModuleLayoutViewModel_SettingsSaved {
            get {
                return ResourceManager.GetString("ModuleLayoutViewModel_SettingsSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Отменить&quot;.
        /// </summary>
        public static string ModuleScannersView_Cancel {
            get {
                return ResourceManager.GetString("ModuleScannersView_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Подключить&quot;.
        /// </summary>
        public static string ModuleScannersView_Connect {
            get {
                return ResourceManager.GetString("ModuleScannersView_Connect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Модули не найдены&quot;.
        /// </summary>
        public static string ModuleScannersView_ModulesNotFound {
            get {
                return ResourceManager.GetString("ModuleScannersView_ModulesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сканирование&quot;.
        /// </summary>
        public static string ModuleScannersView_Scanning {
            get {
                return ResourceManager.GetString("ModuleScannersView_Scanning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значения в модуле&quot;.
        /// </summary>
        public static string ModuleValue {
            get {
                return ResourceManager.GetString("ModuleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Нет&quot;.
        /// </summary>
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Параметры без группы&quot;.
        /// </summary>
        public static string OtherParameters {
            get {
                return ResourceManager.GetString("OtherParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выберете файл конфигурации&quot;.
        /// </summary>
        public static string RecentConfigurationsView_EmptyList {
            get {
                return ResourceManager.GetString("RecentConfigurationsView_EmptyList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Последние файлы конфигурации&quot;.
        /// </summary>
        public static string RecentConfigurationsView_LastFileSettings {
            get {
                return ResourceManager.GetString("RecentConfigurationsView_LastFileSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Создать отчет&quot;.
        /// </summary>
        public static string ReportDialogView_GenerateReport {
            get {
                return ResourceManager.GetString("ReportDialogView_GenerateReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Процесс создания отчета&quot;.
        /// </summary>
        public static string ReportDialogView_GenerateReportProccess {
            get {
                return ResourceManager.GetString("ReportDialogView_GenerateReportProccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Группы для отчета&quot;.
        /// </summary>
        public static string ReportDialogView_ReportGroups {
            get {
                return ResourceManager.GetString("ReportDialogView_ReportGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Настройки отчета&quot;.
        /// </summary>
        public static string ReportDialogView_ReportSettings {
            get {
                return ResourceManager.GetString("ReportDialogView_ReportSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;По умолчанию&quot;.
        /// </summary>
        public static string ResetValue {
            get {
                return ResourceManager.GetString("ResetValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Комментарий&quot;.
        /// </summary>
        public static string SamplingSavingGroupsView_Comment {
            get {
                return ResourceManager.GetString("SamplingSavingGroupsView_Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выбранные группы&quot;.
        /// </summary>
        public static string SamplingSavingGroupsView_Groups {
            get {
                return ResourceManager.GetString("SamplingSavingGroupsView_Groups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файлы конфигуратора модулей (*.modbcf)|*.modbcf|Все файлы (*.*)|*.*&quot;.
        /// </summary>
        public static string SaveFileSettingsFilter {
            get {
                return ResourceManager.GetString("SaveFileSettingsFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Выбрать все&quot;.
        /// </summary>
        public static string SelectAll {
            get {
                return ResourceManager.GetString("SelectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл не содержит корректной сигнатуры.
        ///
        ///&quot;.
        /// </summary>
        public static string SignatureIsNotValidMessage {
            get {
                return ResourceManager.GetString("SignatureIsNotValidMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл не содержит корректной сигнатуры.
        ///
        ///Продолжить загрузку?&quot;.
        /// </summary>
        public static string SignatureIsNotValidQuestion {
            get {
                return ResourceManager.GetString("SignatureIsNotValidQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение не задано&quot;.
        /// </summary>
        public static string SimpleCellEditorViewModel_NoValue {
            get {
                return ResourceManager.GetString("SimpleCellEditorViewModel_NoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Показать окно&quot;.
        /// </summary>
        public static string TabModuleConfigurationView_ShowWindow {
            get {
                return ResourceManager.GetString("TabModuleConfigurationView_ShowWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранить изменения в файл?&quot;.
        /// </summary>
        public static string TabModuleConfigurationViewModel_SaveChangesInFile {
            get {
                return ResourceManager.GetString("TabModuleConfigurationViewModel_SaveChangesInFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранить настройки в файл&quot;.
        /// </summary>
        public static string TabModuleConfigurationViewModel_SaveSettingsInFile {
            get {
                return ResourceManager.GetString("TabModuleConfigurationViewModel_SaveSettingsInFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Ориентация редакторов&quot;.
        /// </summary>
        public static string TabsPanelView_EditorsOrienation {
            get {
                return ResourceManager.GetString("TabsPanelView_EditorsOrienation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Горизонтально&quot;.
        /// </summary>
        public static string TabsPanelViewModel_Horizontal {
            get {
                return ResourceManager.GetString("TabsPanelViewModel_Horizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Вертикально&quot;.
        /// </summary>
        public static string TabsPanelViewModel_Vertical {
            get {
                return ResourceManager.GetString("TabsPanelViewModel_Vertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Неизвестный модуль&quot;.
        /// </summary>
        public static string UnknownModule {
            get {
                return ResourceManager.GetString("UnknownModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Снять выделение&quot;.
        /// </summary>
        public static string UnselectAll {
            get {
                return ResourceManager.GetString("UnselectAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Уважаемый пользователь обнаружены изменения в настроках. Для сохранения настроек необходимо выбрать &quot;Сохранить настройки в файл&quot; (Ctrl + S).&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_ErrorSaveSetting {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_ErrorSaveSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл конфигурации пуст&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_FileIsNotBeOpen {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_FileIsNotBeOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл не является файлом импорта&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_FileIsNotImport {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_FileIsNotImport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл не принадлежит данному модулю&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_FileIsNotMC {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_FileIsNotMC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Файл не найден&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_FileNotExist {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_FileNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Загрузка параметров&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_LoadParameters {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_LoadParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Старый конфигурационный файл не найден&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_NotExistOldConfig {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_NotExistOldConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Не удалось найти файл конфигурации&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_NotFoundConfig {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_NotFoundConfig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Загрузка настроек&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_OpeningFilesSetting {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_OpeningFilesSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Параметр&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_ParamWithTagNotExist {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_ParamWithTagNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранение параметров&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_SaveParameters {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_SaveParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Сохранение настроек&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_SaveSetting {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_SaveSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Значение параметра не было загружено&quot;.
        /// </summary>
        public static string XmlConfigurationsStorage_ValueIsNotLoad {
            get {
                return ResourceManager.GetString("XmlConfigurationsStorage_ValueIsNotLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Версия&quot;.
        /// </summary>
        public static string XmlVersion {
            get {
                return ResourceManager.GetString("XmlVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на &quot;Да&quot;.
        /// </summary>
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
