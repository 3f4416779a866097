namespace PrineFen.Communicators.ModbusTcpCommunicator.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализированных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл RESX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PrineFen.Communicators.ModbusTcpCommunicator.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Ищет локализованную строку, похожую на Адрес.
        /// </summary>
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие COM-порта...
        /// </summary>
        public static string ComPortOpening {
            get {
                return ResourceManager.GetString("ComPortOpening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение к модулю по адресу.
        /// </summary>
        public static string ConnectedTo {
            get {
                return ResourceManager.GetString("ConnectedTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на произошла и была прочитана. (
        /// </summary>
        public static string ErrorMessageAccured {
            get {
                return ResourceManager.GetString("ErrorMessageAccured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при записи команды (прошивки) в модуль.
        /// </summary>
        public static string ErrorMessageCommand {
            get {
                return ResourceManager.GetString("ErrorMessageCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при тестовом запросе.
        /// </summary>
        public static string ErrorMessageConnectionTest {
            get {
                return ResourceManager.GetString("ErrorMessageConnectionTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при чтении данных из модуля.
        /// </summary>
        public static string ErrorMessageReading {
            get {
                return ResourceManager.GetString("ErrorMessageReading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при записи данных в модуль (неизвестная команда).
        /// </summary>
        public static string ErrorMessageUnknownCommand {
            get {
                return ResourceManager.GetString("ErrorMessageUnknownCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Была ошибка в запросе к модулю.
        /// </summary>
        public static string ErrorMessageWhenRequesting {
            get {
                return ResourceManager.GetString("ErrorMessageWhenRequesting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при записи данных в модуль (список).
        /// </summary>
        public static string ErrorMessageWriting {
            get {
                return ResourceManager.GetString("ErrorMessageWriting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на при подключении COM-порта..
        /// </summary>
        public static string ErrorWhenConnectingToComPort {
            get {
                return ResourceManager.GetString("ErrorWhenConnectingToComPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IP адрес прибора.
        /// </summary>
        public static string IpAddress {
            get {
                return ResourceManager.GetString("IpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Порт TCP.
        /// </summary>
        public static string IpPort {
            get {
                return ResourceManager.GetString("IpPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Адрес модуля.
        /// </summary>
        public static string ModuleAddress {
            get {
                return ResourceManager.GetString("ModuleAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрос или ответ пуст..
        /// </summary>
        public static string RequestOrResponseIsEmpty {
            get {
                return ResourceManager.GetString("RequestOrResponseIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина ответа модуля на прочитанные данные слишком маленькая..
        /// </summary>
        public static string ResponseLengthError {
            get {
                return ResourceManager.GetString("ResponseLengthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка теста связи..
        /// </summary>
        public static string TestConnectionError {
            get {
                return ResourceManager.GetString("TestConnectionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно выполнить тест связи, так как не включено повторение запросов..
        /// </summary>
        public static string TestConnectionRepeatError {
            get {
                return ResourceManager.GetString("TestConnectionRepeatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проверка ответа на запрос.
        /// </summary>
        public static string TestModuleConnection {
            get {
                return ResourceManager.GetString("TestModuleConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При проверке связи с модулем при подключении к COM-порту возникла ошибка..
        /// </summary>
        public static string TestModuleConnectionError {
            get {
                return ResourceManager.GetString("TestModuleConnectionError", resourceCulture);
            }
        }
    }
}
