namespace AMVComplex2.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AMVComplex2.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Файл не существует..
        /// </summary>
        internal static string ErrorMessagePresetNotExist {
            get {
                return ResourceManager.GetString("ErrorMessagePresetNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную В файле присутствуют ошибки.\В preset.txt задано нулевое значение для line.
        /// </summary>
        internal static string ErrorMessagePresetWrong {
            get {
                return ResourceManager.GetString("ErrorMessagePresetWrong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Задача находится в процессе выполнения. Прервать?.
        /// </summary>
        internal static string MessageRemoveTaskInProgress {
            get {
                return ResourceManager.GetString("MessageRemoveTaskInProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Удаление.
        /// </summary>
        internal static string MessageTitleRemoveTask {
            get {
                return ResourceManager.GetString("MessageTitleRemoveTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Произошла ошибка ;с.
        /// </summary>
        internal static string TaskStateError {
            get {
                return ResourceManager.GetString("TaskStateError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Конвертация завершена.
        /// </summary>
        internal static string TaskStateFinished {
            get {
                return ResourceManager.GetString("TaskStateFinished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Индексация.
        /// </summary>
        internal static string TaskStateIndexing {
            get {
                return ResourceManager.GetString("TaskStateIndexing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Добавление звука.
        /// </summary>
        internal static string TaskStateMuxing {
            get {
                return ResourceManager.GetString("TaskStateMuxing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Подготовка конвертации.
        /// </summary>
        internal static string TaskStatePreparing {
            get {
                return ResourceManager.GetString("TaskStatePreparing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную В очереди на конвертацию.
        /// </summary>
        internal static string TaskStateWaiting {
            get {
                return ResourceManager.GetString("TaskStateWaiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную ...
        /// </summary>
        internal static string ThreeDots {
            get {
                return ResourceManager.GetString("ThreeDots", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Ошибка.
        /// </summary>
        internal static string TitleError {
            get {
                return ResourceManager.GetString("TitleError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Ошибка в preset.txt.
        /// </summary>
        internal static string TitleErrorPreset {
            get {
                return ResourceManager.GetString("TitleErrorPreset", resourceCulture);
            }
        }
    }
}
