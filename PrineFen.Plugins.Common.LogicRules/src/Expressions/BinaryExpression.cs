/*
 * A tree node with one operation and two operand subtrees; Accept dispatches to the visitor's
 * BinaryExpression overload. For Assign, the parser puts the value on the left and the target
 * Variable on the right, which is the layout CodeGeneratorBase expects.
 */
namespace PrineFen.Plugins.Common.LogicRules.Expressions
{
  public class BinaryExpression : Expression
  {
    public enum EOperation : byte
    {
      Assign = 0,
      BitwiseOr,
      BitwiseXor,
      BitwiseAnd
    }

    #region Constructor
    public BinaryExpression(EOperation operation, Expression leftOp, Expression rightOp)
    {
      this.Operation = operation;
      this.LeftOperand = leftOp;
      this.RightOperand = rightOp;
    }
    #endregion

    #region Built-in properties

    public EOperation Operation { get; }

    public virtual Expression LeftOperand { get; }

    public virtual Expression RightOperand { get; }
    #endregion

    #region Visitor Pattern

    public override void Accept(IVisitor visitor)
    {
      visitor.Visit(this);
    }
    #endregion
  }
}
