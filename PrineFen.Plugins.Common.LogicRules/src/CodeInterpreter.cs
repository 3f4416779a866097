using PrineFen.Plugins.Common.LogicRules.Exceptions;

namespace PrineFen.Plugins.Common.LogicRules
{
  public abstract class CodeInterpreter
  {
    #region Код программы
    /// <summary>
    /// Данные
    /// </summary>
    public enum EData : byte
    {
      /// <summary>
      /// Пусто
      /// </summary>
      NoData = 0,

      /// <summary>
      /// Глобальные параметры
      /// </summary>
      SysStatusGlobal,

      /// <summary>
      /// Ошибки
      /// </summary>
      SysStatusError,

      /// <summary>
      /// Предупреждения
      /// </summary>
      SysStatusWarning,

      /// <summary>
      /// Установки ПУ
      /// </summary>
      MemorySetPC,

      /// <summary>
      /// Область глобальной памяти
      /// </summary>
      MemoryGlobal,

      /// <summary>
      /// Область памяти цикла
      /// </summary>
      MemoryCycle,

      /// <summary>
      /// Область локальной памяти
      /// </summary>
      MemoryLocal,

      /// <summary>
      /// Статус - Частота
      /// </summary>
      StatusFrequency,

      /// <summary>
      /// Статус - Переменная
      /// </summary>
      StatusVariable,

      /// <summary>
      /// Контрольная Точка
      /// </summary>
      cnTestPoint,

      /// <summary>
      /// Стабильность
      /// </summary>
      cnTestStability,

      /// <summary>
      /// Флаг перехода
      /// </summary>
      cnTestJumpFlag,

      /// <summary>
      /// Активность перехода
      /// </summary>
      cnTestJumpActive,

      /// <summary>
      /// Тренд
      /// </summary>
      cnTestTrend,
    }

    /// <summary>
    /// Действие
    /// </summary>
    public enum EAction : byte
    {
      /// <summary>
      /// Без действия
      /// </summary>
      NoAction = 0,

      /// <summary>
      /// Переслать в регистр
      /// </summary>
      MoveToReg,

      /// <summary>
      /// Переслать в локальную память
      /// </summary>
      MoveRegToMem,

      /// <summary>
      /// Операция с регистром
      /// </summary>
      Negation = 0x0004,

      /// <summary>
      /// Побитная операция ИЛИ
      /// </summary>
      BitwiseOr,

      /// <summary>
      /// Побитная операция И
      /// </summary>
      BitwiseAnd,

      /// <summary>
      /// Побитная операция Исключающее ИЛИ
      /// </summary>
      BitwiseXor,

      /// <summary>
      /// Конец.
      /// </summary>
      EndOperation = 0x1F,
    }

    /// <summary>
    /// Побитовая маска
    /// </summary>
    public enum EMask
    {
      /// <summary>
      /// Индекс 
      /// <para>0000 0000 0011 1111</para>
      /// </summary>
      Index = 0x003F,

      /// <summary>
      /// Данные 
      /// <para>0111 1100 0000</para>
      /// </summary>
      Data = 0x07C0,

      /// <summary>
      /// Действие 
      /// <para>1111 1000 0000 0000</para>
      /// </summary>
      Action = 0xF800,
    }

    /// <summary>
    /// Сдвиг в битах до данного параметра
    /// </summary>
    public enum EShift
    {
      /// <summary>
      /// Сдвиг до индекса 
      /// </summary>
      Index = 0x00,

      /// <summary>
      /// Сдвиг до данных 
      /// </summary>
      Data = 0x06,

      /// <summary>
      /// Сдвиг до действия 
      /// </summary>
      Action = 0x0B,
    }
    #endregion

    #region Другие константы
    /// <summary>
    /// Максимальное количество слов
    /// </summary>
    public const int MAX_INSTRUCTION_NUM = 14;

    /// <summary>
    /// Максимальная емкость памяти
    /// </summary>
    public const int MAX_MEMORY_CAPACITY = 0x0F + 1;
    #endregion

    #region Implementation Methods
    /// <summary>
    /// Pulls the value from memory
    /// </summary>
    protected abstract void PullFromMemory();

    /// <summary>
    /// Pushes the value to memory
    /// </summary>
    protected abstract void PushToMemory();

    /// <summary>
    /// Moves to reg.
    /// </summary>
    protected abstract void MoveToReg();

    /// <summary>
    /// Assignment.
    /// </summary>
    protected abstract void Assign();

    /// <summary>
    /// Bitwise OR operation.
    /// </summary>
    protected abstract void BitwiseOr();

    /// <summary>
    /// Bitwise XOR operation.
    /// </summary>
    protected abstract void BitwiseXor();

    /// <summary>
    /// Bitwise AND operation.
    /// </summary>
    protected abstract void BitwiseAnd();

    /// <summary>
    /// Negation the value 
    /// </summary>
    protected abstract void Negate();
    #endregion
  }
}
