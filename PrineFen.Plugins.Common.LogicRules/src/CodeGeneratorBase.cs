/*
 * Walks an expression tree as a visitor and turns each node into calls to the abstract emit
 * methods, so subclasses such as InstructionCodeGen decide the actual encoding. The call order
 * follows a single-register model. An operand that is a Variable never gets a step of its own; it
 * is visited right after the instruction that uses it, so a subclass can write the variable into
 * that instruction. When both sides of a binary node are compound, the right result is spilled
 * with PushToMemory and read back with PullFromMemory.
 */
using System;
using PrineFen.Plugins.Common.LogicRules.Expressions;
using PrineFen.Plugins.Common.LogicRules.Properties;

namespace PrineFen.Plugins.Common.LogicRules
{
  public abstract class CodeGeneratorBase : CodeInterpreter, IVisitor
  {
    #region Implementation of IVisitor

    /// <summary>
    ///  Visitor for UnaryExpression
    /// </summary>
    /// <param name="expression">accept expression</param>
    public virtual void Visit(UnaryExpression expression)
    {
      // The type test is exact, so only a bare Variable operand gets a MoveToReg first, which its
      // own Visit then fills. A compound operand computes its value into the register by itself.
      if (expression.Operand.GetType() == typeof(Variable))
        MoveToReg();
      expression.Operand.Accept(this);

      // Negate follows the operand's code only for Negation; any other value returns with the
      // operand loaded and nothing more emitted.
      if (expression.Operation != UnaryExpression.EOperation.Negation)
        return;

      Negate();
    }

    /// <summary>
    ///  Visitor for BinaryExpression
    /// </summary>
    /// <param name="expression">accept expression</param>
    public virtual void Visit(BinaryExpression expression)
    {
      bool leftIsVariable = expression.LeftOperand.GetType() == typeof(Variable);
      bool rightIsVariable = expression.RightOperand.GetType() == typeof(Variable);

      // When both sides are Variables, nothing has loaded the register yet, so a MoveToReg is
      // emitted for the left one to fill. For example, a & b gives MoveToReg a, then BitwiseAnd b.
      if (leftIsVariable & rightIsVariable)
        MoveToReg();

      if (rightIsVariable)
      {
        // rightOperand is Variable
        expression.LeftOperand.Accept(this);
        // The left side is now in the register, so the operation instruction comes next, and the
        // right Variable visited after it becomes that instruction's operand. For Assign this
        // operand is the store target, so "x -> memoryGlobal.3" ends in MoveRegToMem memGL.3.
        switch (expression.Operation)
        {
          case BinaryExpression.EOperation.Assign:
            Assign();
            break;
          case BinaryExpression.EOperation.BitwiseOr:
            BitwiseOr();
            break;
          case BinaryExpression.EOperation.BitwiseXor:
            BitwiseXor();
            break;
          case BinaryExpression.EOperation.BitwiseAnd:
            BitwiseAnd();
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
        expression.RightOperand.Accept(this);
      }
      else
      {
        // rightOperand isn't Variable
        expression.RightOperand.Accept(this);
        // The right side is already computed into the register. Or, Xor and And are commutative,
        // so the left Variable can serve as the operand of the operation instruction. Assign into
        // something that is not a Variable has no target, so it throws.
        if (leftIsVariable)
        {
          // leftOperand is Variable
          switch (expression.Operation)
          {
            case BinaryExpression.EOperation.Assign:
              throw new ArgumentException(Resources.AssignError);
            case BinaryExpression.EOperation.BitwiseOr:
              BitwiseOr();
              expression.LeftOperand.Accept(this);
              break;
            case BinaryExpression.EOperation.BitwiseXor:
              BitwiseXor();
              expression.LeftOperand.Accept(this);
              break;
            case BinaryExpression.EOperation.BitwiseAnd:
              BitwiseAnd();
              expression.LeftOperand.Accept(this);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
        else
        {
          // leftOperand isn't Variable
          PushToMemory();
          expression.LeftOperand.Accept(this);
          switch (expression.Operation)
          {
            case BinaryExpression.EOperation.Assign:
              throw new ArgumentException(Resources.AssignError);
            case BinaryExpression.EOperation.BitwiseOr:
              BitwiseOr();
              break;
            case BinaryExpression.EOperation.BitwiseXor:
              BitwiseXor();
              break;
            case BinaryExpression.EOperation.BitwiseAnd:
              BitwiseAnd();
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
          PullFromMemory();
        }
      }
    }

    /// <summary>
    ///  Visitor for Variable
    /// </summary>
    /// <param name="variable">accept variable</param>
    public virtual void Visit(Variable variable)
    {
    }
    #endregion
  }
}
