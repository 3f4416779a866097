namespace PrineFen.Plugins.Common.CellFlag.Properties {
    
    
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PrineFen.Plugins.Common.CellFlag.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на "Да".
        /// </summary>
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes");
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на "Нет".
        /// </summary>
        internal static string No {
            get {
                return ResourceManager.GetString("No");
            }
        }
    }
}
