namespace PrineFen.Plugins.Common.LogicRules
{
  public class Operation
  {
    /// <summary>
    /// This numbering is separate from BinaryExpression.EOperation and EAction. The emit methods
    /// match them by name, not by value.
    /// </summary>
    public enum ECode : byte
    {
      Negation = 0,
      BitwiseOr,
      BitwiseXor,
      BitwiseAnd,
      Assign,
    }

    #region Constructor
    public Operation(ECode code, int priority, string symbol)
    {
      this.Code = code;
      this.Priority = priority;
      this.Symbol = symbol;
    }
    #endregion

    #region Built-in properties

    public ECode Code { get; }
    public int Priority { get; }

    public string Symbol { get; }
    #endregion
  }
}
