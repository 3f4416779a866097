namespace PrineFen.Interfaces.Configurations
{
    using System;

    /// <summary>
    /// Интерфейс для всех типов данных, которые используются в модулях
    /// </summary>
    public interface IDataType : ICloneable
    {
        /// <summary>
        /// Базовый тип данных
        /// </summary>
        EBaseType BaseType { get; }

        /// <summary>
        /// Название ячейки, которая выводит данный тип
        /// </summary>
        string CellTypeName { get; }

        /// <summary>
        /// Фильтрует наиболее подходящий тип по заданной версии
        /// </summary>
        /// <param name="version">Версия, относительно которой происходит фильтрация типов</param>
        void FilterByVersion(IVersion version);

        /// <summary>
        /// Определяет равны ли два типа данных при определенной версии
        /// </summary>
        /// <param name="version1">Версия 1</param>
        /// <param name="version2">Версия 2</param>
        /// <returns>True, если типы эквивалентны. False - типы не идентичны</returns>
        bool IsEqualByVersion(IVersion version1, IVersion version2);

        /// <summary>
        /// Длина требуемая для передачи 1 значения данного типа
        /// </summary>
        /// <returns>Количество байт</returns>
        int GetByteLength();

        /// <summary>
        /// Получает код базового типа
        /// </summary>
        /// <returns>Код типа</returns>
        TypeCode GetBaseTypeCode();

        /// <summary>
        /// Получает тип какой хрантся (можно использовать для автоконвертации)
        /// </summary>
        /// <returns>Тип</returns>
        Type GetBaseType();

        /// <summary>
        /// Минимальное число из типов данных
        /// </summary>
        /// <returns>Минимальное значение типа</returns>
        object GetMinValue();

        /// <summary>
        /// Создание дефолтного значения для данного типа из набора байт
        /// </summary>
        /// <param name="length">Длина данных</param>
        /// <param name="startIndex">Стартовый индекс, с которого будут создоваться данные</param>
        /// <returns>Дефолтное значение из набора байт в данном типе </returns>
        object DefaultValue(int length, int startIndex);

        /// <summary>
        /// Преобразование 'массива' байт в значение данного типа
        /// </summary>
        /// <param name="data">'массив' байт</param>
        /// <param name="startIndex">Стартовый индекс, с которого будут браться данные</param>
        /// <returns>Значение, полученное из 'массива' байт на основе данного типа</returns>
        object FetchValue(byte[] data, int startIndex);

        /// <summary>
        /// Преобразование значения данного типа в 'массив' байт 
        /// </summary>
        /// <param name="value">Значение, которое необходимо преобразовать в 'массив' байт</param>
        /// <param name="data">'Массив' байт</param>
        /// <param name="destinationIndex">Позиция, с которой начинать записывать данные</param>
        void CommitValue(object value, byte[] data, int destinationIndex);

        /// <summary>
        /// Конвертации одного объекта в строковое представление с учетом числового формата
        /// </summary>
        /// <param name="oValue">Объект, представляющий собой значение соответствующего типа</param>
        /// <param name="formatMeasure">Формат измерений для представления значения</param>
        string ConvertToString(object oValue, IFormatMeasure formatMeasure);

        /// <summary>
        /// Попытка привести строку к представляющему ее объекту данного типа данных
        /// </summary>
        /// <param name="strValue">Строка, которую необходимо привести к объекту данного типа</param>
        /// <param name="formatMeasure">Числовой формат вводимого значения</param>
        /// <param name="value">Результат преобразования</param>
        /// <returns>
        /// true, если strValue была преобразована; в противном случае, значение false.
        /// </returns>
        bool TryParse(string strValue, IFormatMeasure formatMeasure, out object value);

        /// <summary>
        /// Приведение строки к представляющему ее объекту данного типа данных
        /// </summary>
        /// <param name="strValue">Строка, которую необходимо привести к объекту данного типа</param>
        /// <param name="formatMeasure">Числовой формат вводимого значения</param>
        /// <returns>Объект, преобразованный из строки</returns>
        object Parse(string strValue, IFormatMeasure formatMeasure);

        /// <summary>
        /// Проверка двух значений на равенство с учетом точности типа
        /// </summary>
        /// <param name="value1">Значение 1</param>
        /// <param name="value2">Значение 2</param>
        /// <returns>True, если значения равны. False - значения не имею равенства</returns>
        bool IsEqualsValues(object value1, object value2);
    }
}
