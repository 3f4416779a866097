using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PrineFen.Interfaces.Configurations;

namespace PrineFen.Interfaces
{
    /// <summary>
    /// Утилиты для моделей
    /// </summary>
    public static class ModelExtensions
    {
        /// <summary>
        /// Преобразует значение параметра в строку
        /// </summary>
        public static string ObjectValueToTextValue(object value)
        {
            if (value is Array array)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var val in array)
                {
                    sb.Append($"{val}, ");
                }
                return sb.ToString().TrimEnd(',', ' ');
            }

            return value?.ToString() ?? "null";
        }

        /// <summary>
        /// Получить все команды из группы параметров
        /// </summary>
        /// <param name="group">Группа параметров</param>
        public static List<IModuleCommand> GetAllCommandsFromParameterGroup(this IParameterGroup group)
        {
            List<IModuleCommand> commandList = new List<IModuleCommand>();
            FillCommandListFromParametersGroup(group, commandList);
            return commandList;
        }

        private static void FillCommandListFromParametersGroup(IParameterGroup group, List<IModuleCommand> commandList)
        {
            commandList.AddRange(group.Commands);

            foreach (var childGroup in group.ChildGroups)
            {
                FillCommandListFromParametersGroup(childGroup, commandList);
            }
        }

        /// <summary>
        /// Получить все группы из группы параметров (ВКЛЮЧАЯ ТЕКУЩУЮ группу) !!
        /// </summary>
        /// <param name="group">Группа параметров</param>
        public static List<IParameterGroup> GetAllGroupsFromParameterGroup(this IParameterGroup group)
        {
            List<IParameterGroup> groupList = new List<IParameterGroup> { group };
            FillParameterGroupsListFromParametersGroup(group, groupList);
            return groupList;
        }

        private static void FillParameterGroupsListFromParametersGroup(IParameterGroup group, List<IParameterGroup> groupList)
        {
            groupList.AddRange(group.ChildGroups);

            foreach (var childGroup in group.ChildGroups)
            {
                FillParameterGroupsListFromParametersGroup(childGroup, groupList);
            }
        }

        /// <summary>
        /// Имеет ли групп параметров хотя бы один параметр с установленным значением.
        /// </summary>
        public static bool HasParametersWithSetValue(this IParameterGroup group)
        {
            return group.Parameters
               .Where(param => param.Register.AccessMode == ERegisterAccessMode.ReadWrite || param.Register.AccessMode == ERegisterAccessMode.WriteOnly)
               .Any(param => param.Register.AccessMode == ERegisterAccessMode.ReadWrite && param.CurrentValue != null ||
                             param.Register.AccessMode == ERegisterAccessMode.WriteOnly && param.CurrentValue != param.ModuleValue)
            ||
            group.ChildGroups.Any(HasParametersWithSetValue);
        }

        /// <summary>
        /// Получить список всех параметров, которые располагаются внутри группы (включая вложенные)
        /// </summary>
        /// <param name="group">Группа параметров</param>
        public static List<IParameter> GetAllParametersFromParameterGroup(this IParameterGroup group)
        {
            List<IParameter> parametersList = new List<IParameter>();
            FillParametersListFromParametersGroup(group, parametersList);
            return parametersList;
        }

        private static void FillParametersListFromParametersGroup(IParameterGroup group, List<IParameter> parametersList)
        {
            parametersList.AddRange(group.Parameters);

            foreach (var childGroup in group.ChildGroups)
            {
                FillParametersListFromParametersGroup(childGroup, parametersList);
            }
        }

        /// <summary>
        /// Найти все группы параметров по пути поиска
        /// </summary>
        /// <param name="group">Корневая могруппа</param>
        /// <param name="arPath">Путь поиска: tag-ы подгрупп, разделённые точкой</param>
        /// <param name="index">Текущая группа в пути tag-ов</param>
        /// <remarks>Корневая группа не участвует в пути поиска</remarks>
        public static List<IParameterGroup> FindParameterGroupsByTagPath(this IParameterGroup group, string[] arPath, int index)
        {
            if ((index >= arPath.Length) ||
                (!string.IsNullOrEmpty(group.Tag) && group.Tag != arPath[index]))
            {
                // Не входит в путь
                return null;
            }

            var newIndex = index;

            if (!string.IsNullOrEmpty(group.Tag))
            {
                newIndex++;
            }

            if (newIndex == arPath.Length)
            {
                return new List<IParameterGroup> { group };
            }

            List<IParameterGroup> findedGroup = new List<IParameterGroup>();

            var childs = group.ChildGroups.ToList();
            if (childs.Count > 0)
            {
                for (int i = 0; i < group.ChildGroups.Count(); i++)
                {
                    var foundGroups = FindParameterGroupsByTagPath(childs[i], arPath, newIndex);
                    if (foundGroups != null)
                    {
                        findedGroup.AddRange(foundGroups);
                    }
                }
            }

            return findedGroup;
        }

        /// <summary>
        /// Найти группу параметров по пути поиска
        /// </summary>
        /// <param name="group">Корневая группа</param>
        /// <param name="arPath">Путь поиска: tag-и подгрупп, разделённые точкой</param>
        /// <param name="index">Текущая группа в пути tag-ов</param>
        /// <remarks>Корневая группа не участвует в пути поиска</remarks>
        public static IParameterGroup FindParameterGroupByTagPath(this IParameterGroup group, string[] arPath, int index = 0)
        {
            if ((index >= arPath.Length) ||
                (!string.IsNullOrEmpty(group.Tag) && group.Tag != arPath[index]))
            {
                // Не входит в путь
                return null;
            }

            int newIndex = index;

            if (!string.IsNullOrEmpty(group.Tag))
            {
                newIndex++;
            }

            if (newIndex == arPath.Length)
            {
                return group;
            }

            IParameterGroup findedGroup = null;

            var child = group.ChildGroups.ToList();
            if (child.Count > 0)
            {
                findedGroup = FindParameterGroupByTagPath(child[0], arPath, newIndex);
                for (int i = 1; findedGroup == null && i < group.ChildGroups.Count(); i++)
                {
                    findedGroup = FindParameterGroupByTagPath(child[i], arPath, newIndex);
                }
            }

            return findedGroup;
        }

        /// <summary>
        /// Найти элементы (группы параметров, параметры и команды) по указанному пути тегов исходя из группы параметров как корневой
        /// <para>Путь тегов указывается через разделитель <c>PathSeparator</c></para>
        /// <para>Для поиска корневой группы в пути тегов должен быть указан пустой (отсутствущий) tag</para>
        /// </summary>
        /// <param name="group">Группа параметров</param>
        /// <param name="tagsPath">Путь тегов</param>
        public static List<object> FindAllObjectsByTag(this IParameterGroup group, string tagsPath)
        {
            var objectList = new List<object>();
            FindAllObjectsFromParametersGroupByTag(group, objectList, tagsPath);
            return objectList;
        }

        /// <summary>
        /// Определяет, содержит ли группа параметров или её подгруппы элементы (группы параметров, параметры и команды), которые имеют указанный путь тегов
        /// </summary>
        /// <param name="group">Группа параметров</param>
        /// <param name="tagsPath">Путь тегов</param>
        public static bool ParameterGroupIsContainsObjectWithTag(this IParameterGroup group, string tagsPath)
        {
            var objectList = new List<object>();
            FindAllObjectsFromParametersGroupByTag(group, objectList, tagsPath);
            return objectList.Count > 0;
        }

        /// <summary>
        /// Поиск объектов по тегу (рекурсивно)
        /// </summary>
        private static void FindAllObjectsFromParametersGroupByTag(IParameterGroup group, List<object> objectList, string tagsPath)
        {
            if (group.TagsPath == tagsPath)
            {
                objectList.Add(group);
            }

            objectList.AddRange(group.Parameters.Where(param => param.TagsPath == tagsPath));
            objectList.AddRange(group.Commands.Where(command => command.TagsPath == tagsPath));

            foreach (var childGroup in group.ChildGroups)
            {
                FindAllObjectsFromParametersGroupByTag(childGroup, objectList, tagsPath);
            }
        }

        /// <summary>
        /// Найти параметр в конфигурации по его тегу и заранее прочитанному адресу
        /// </summary>
        /// <param name="parameterGroup">Конфигурация в котором требуется найти параметр</param>
        /// <param name="parameterTag">Тег параметра</param>
        /// <param name="parameterAddress">Адрес параметра в модуле</param>        
        /// <returns>Найденный параметр</returns>
        /// <remarks>Для функции возврата найденного параметра то, что адрес в найденном параметре совпал с указанным не гарантируется</remarks>
        public static IParameter FindParameterByTagAndAddress(this IParameterGroup parameterGroup, string parameterTag, int parameterAddress)
        {
            var foundedParameterList = GetAllParametersFromParameterGroup(parameterGroup).FindAll(x => x.Tag.ToUpper() == parameterTag.ToUpper() && x.Register.Address == parameterAddress);
            if (foundedParameterList.Count > 1)
            {
                throw new InvalidOperationException(
                    $"Найдено {foundedParameterList.Count} параметров с тегом {parameterTag} и адресом {parameterAddress} в текущей конфигурации.");
            }
            return foundedParameterList.Count == 1 ? foundedParameterList[0] : null;
        }

        /// <summary>
        /// Найти параметр в конфигурации по его тегу (tag + address) (2 буквы + 4 шестн. символа)
        /// </summary>
        /// <param name="parameterGroup">Конфигурация в котором требуется найти параметр</param>
        /// <param name="parameterTagAndAddressHex">Тег параметра + адрес, записанный в шестнадцатиричном формате</param>        
        /// <returns>Найденный параметр</returns>
        /// <remarks>Для функции возврата найденого параметра то, что адрес в найденном параметре совпал с указанным не гарантируется</remarks>
        public static IParameter FindParameterByTagAndAddress(this IParameterGroup parameterGroup, string parameterTagAndAddressHex)
        {
            var foundedParameterList = GetAllParametersFromParameterGroup(parameterGroup).FindAll(x => string.Equals(GetTagAndAddressStringFromParameter(x), parameterTagAndAddressHex, StringComparison.InvariantCultureIgnoreCase));
            if (foundedParameterList.Count > 1)
            {
                throw new InvalidOperationException(
                    $"Найдено {foundedParameterList.Count} параметров с тегом + адресом {parameterTagAndAddressHex}.");
            }
            return foundedParameterList.Count == 1 ? foundedParameterList[0] : null;
        }

        /// <summary>
        /// Получить Tag + адрес в hex формате из параметра
        /// </summary>
        /// <param name="parameter">Параметр</param>
        public static string GetTagAndAddressStringFromParameter(this IParameter parameter)
        {
            return parameter.Tag + parameter.Register.Address.ToString("x2").PadLeft(4, '0').ToUpper();
        }

        /// <summary>
        /// Может ли группа обрабатываться таблицей?
        /// </summary>
        public static bool IsEnableTable(this IParameterGroup parameterGroup)
        {
            if (parameterGroup.GuiPluginName == null ||
                parameterGroup.GuiPluginName.ToLower() != "table" ||
                parameterGroup.Parameters.Any() ||
                !parameterGroup.ChildGroups.Any())
            {
                return false;
            }

            var samplePattern = parameterGroup.ChildGroups.First();
            foreach (var childGroup in parameterGroup.ChildGroups)
            {
                if (!childGroup.Parameters.Any() ||
                    childGroup.ChildGroups.Any() ||
                    samplePattern != childGroup && (samplePattern.Parameters.Count() != childGroup.Parameters.Count() ||
                    samplePattern.Parameters.Any(sampleParam =>
                    childGroup.Parameters.Count(x => x.Name == sampleParam.Name &&
                                                     x.Tag == sampleParam.Tag &&
                                                     x.IsRefreshing == sampleParam.IsRefreshing &&
                                                     x.ImmediateWrite == sampleParam.ImmediateWrite &&
                                                     x.IsPrivateWriteAccess == sampleParam.IsPrivateWriteAccess &&
                                                     x.SeparatorGroupName == sampleParam.SeparatorGroupName &&
                                                     x.Description == sampleParam.Description &&
                                                     x.AdditionalInfo == sampleParam.AdditionalInfo) != 1)))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
