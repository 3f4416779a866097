/*
 * Loads every .dll in the top level of a directory and returns a new instance of each class whose
 * interface list contains T, created through its parameterless constructor. Files that fail to
 * load and types that fail to construct are skipped without any report, so the result may be
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PrineFen.Interfaces.Plugins
{
    /// <summary>
    /// Фабрика создания плагинов. Получает объекты, которые в любых сборках, находящихся по указанному пути имеют определённый интерфейс Т. 
    /// </summary>
    /// <typeparam name="T">Интерфейс для поиска</typeparam>
    public static class InstanceFromDllCreator<T> where T : class
    {
        /// <summary>
        /// Получить перечисление найденных объектов
        /// </summary>        
        public static IEnumerable<T> GetInstancesFromFile(string directory)
        {
            // A missing directory throws, while a directory with no DLLs returns an empty list.
            if (!Directory.Exists(directory))
            {
                throw new InvalidDataException("Directory is not exists");
            }

            string[] files = Directory.GetFiles(directory, "*.dll", SearchOption.TopDirectoryOnly);

            List<T> founded = new List<T>();

            if (files.Length == 0)
            {
                return founded;
            }

            foreach (string filename in files)
            {
                try
                {
                    var types = Assembly.LoadFrom(filename).GetTypes();
                    foreach (Type type in types)
                    {
                        try
                        {
                            // GetInterfaces also lists interfaces inherited from base classes and
                            // other interfaces, so such classes match too; abstract classes match
                            // but fail to construct.
                            if (type.IsClass && type.GetInterfaces().FirstOrDefault(x => x == typeof(T)) != null)
                            {
                                founded.Add((T)Activator.CreateInstance(type));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return founded;
        }
    }
}
