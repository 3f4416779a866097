/*
 * A tree node with one operand subtree and an operation, of which Negation is the only value.
 * Accept calls the visitor's UnaryExpression overload, which emits the operand before Negate.
 */
namespace PrineFen.Plugins.Common.LogicRules.Expressions
{
  public class UnaryExpression : Expression
  {
    public enum EOperation : byte
    {
      Negation = 0
    }

    #region Constructor

    public UnaryExpression(EOperation operation, Expression operand)
    {
      this.Operation = operation;
      this.Operand = operand;
    }
    #endregion

    #region Built-in properties

    public EOperation Operation { get; }

    public virtual Expression Operand { get; }
    #endregion

    #region Visitor Pattern

    public override void Accept(IVisitor visitor)
    {
      visitor.Visit(this);
    }
    #endregion
  }
}
