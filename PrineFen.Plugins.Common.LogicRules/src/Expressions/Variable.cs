/*
 * A leaf of the expression tree that names one bit by an area type and a byte index. Its EType
 * numbering starts at 0 and has MemoryPort where EData has MemoryLocal, so an EType value is not
 * the encoded data value and has to be mapped. Accept calls the visitor's Variable overload.
 */
namespace PrineFen.Plugins.Common.LogicRules.Expressions
{
  public class Variable : Expression
  {
    public enum EType : byte
    {
      SysStatusGlobal = 0,
      SysStatusError,
      SysStatusWarning,
      MemorySetPC,
      MemoryGlobal,
      MemoryCycle,
      MemoryPort,
      StatusFrequency,
      StatusVariable,
      cnTestPoint,
      cnTestStability,
      cnTestJumpFlag,
      cnTestJumpActive,
      cnTestTrend
    }
    #region Constructor

    /// <summary> Создает экземпляр класса переменной.</summary>
    public Variable(EType type, byte index)
    {
      this.Type = type;
      this.Index = index;
    }
    #endregion

    #region Built-in properties

    public EType Type { get; }

    public byte Index { get; }
    #endregion

    #region Visitor Pattern

    public override void Accept(IVisitor visitor)
    {
      visitor.Visit(this);
    }
    #endregion
  }
}
