namespace PrineFen.Interfaces.Configurations
{
    using System;

    /// <summary>
    /// Интерфейс для представления отображения параметра
    /// </summary>
    public interface IFormatMeasure
    {
        /// <summary>
        /// Коэффициент 'А' аппроксимирующей функции вида 'У=АХ+B'
        /// </summary>
        Double? Coeff_A { get; }

        /// <summary>
        /// Коэффициент 'B' аппроксимирующей функции вида 'У=АХ+B'
        /// </summary>
        Double? Coeff_B { get; }

        /// <summary>
        /// Максимально допустимое значение параметра
        /// </summary>
        Double? MaxValue { get; }

        /// <summary>
        /// Минимально допустимое значение параметра
        /// </summary>
        Double? MinValue { get; }

        /// <summary>
        /// Формат преобразования значения в строку
        /// </summary>
        String StringFormat { get; }

        /// <summary>
        /// Единица измерения параметра
        /// </summary> 
        String UnitMeasure { get; }

        /// <summary>
        /// Получает строковое представление переданного значения в соответствии с форматом
        /// </summary>
        /// <param name="value">Значение</param>
        string GetStringValue(double value);

        /// <summary>
        /// Проверяет соответствие переданного значения допустимому диапазону
        /// </summary>
        /// <param name="value">Проверяемое значение</param>
        /// <returns>
        /// Возвращает перечисление, в котором указано к какому типу относится переданное значение
        /// </returns>
        EValueAdmission IsAdmissible(double value);

        /// <summary>
        /// На основе параметров, описывающих отображение данного параметра, преобразует
        /// значение, которое хранится в устройстве в значение для отображения
        /// </summary>
        /// <param name="value">Значение, хранящееся в устройстве</param>
        /// <returns>Значение, отображаемое для пользователя</returns>
        double ScaleValue(double value);

        /// <summary>
        /// Отмасштабированное значение, подлежащее записи в устройство
        /// </summary>
        double UnScaleValue(double value);
    }
}
